using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    /// <summary>
    /// Names the app update that waits for the device: where to download it and its version.
    /// </summary>
    [DataContract]
    public class CheckUpdateResponse : BaseResponse
    {
        /// <summary>
        /// AppxUrl and Id are both left out of the serialized reply when null.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string AppxUrl { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Id { get; set; }

        public CheckUpdateResponse() { }
    }
}
