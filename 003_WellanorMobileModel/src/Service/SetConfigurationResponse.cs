/*
 * Response returning the transaction under which the new configuration was stored.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SetConfigurationResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public SetConfigurationResponse()
        { }
    }
}
