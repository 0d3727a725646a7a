using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    /// <summary>
    /// The error a call failed with; ErrorCode 0 means success.
    /// </summary>
    [DataContract]
    public class ExceptionInfo
    {
        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public string ErrorDetails { get; set; }

        /// <summary>
        /// Written even when 0, because EmitDefaultValue is not turned off here.
        /// </summary>
        [DataMember]
        public int ErrorCode { get; set; }
    }
}
