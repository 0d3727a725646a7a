/*
 * Queue message that adds a serialized Configuration object to the inherited message fields.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class ConfigurationMessage : QueueMessage
    {
        [DataMember]
        public Configuration Configuration { get; set; }

        public ConfigurationMessage()
        { }
    }
}
