/*
 * Request that uploads a ConfigurationMessage wrapping a new Configuration.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SetConfigurationRequest : BaseRequest
    {
        [DataMember]
        public ConfigurationMessage ConfigurationMessage { get; set; }

        public SetConfigurationRequest()
        { }
    }
}
