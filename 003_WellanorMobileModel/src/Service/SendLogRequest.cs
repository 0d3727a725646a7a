/*
 * Request that uploads log text together with a free-form context string.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendLogRequest : BaseRequest
    {
        [DataMember]
        public string LogData { get; set; }

        [DataMember]
        public string Context { get; set; }

        public SendLogRequest()
        {
        }
    }
}
