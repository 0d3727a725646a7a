using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// A configuration package: the zip data and the version read from its config.xml.
    /// </summary>
    [DataContract]
    public class Configuration
    {
        [DataMember]
        public byte[] Data { get; set; }

        /// <summary>
        /// Version is left out of the serialized form when null.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Version { get; set; }
    }
}
