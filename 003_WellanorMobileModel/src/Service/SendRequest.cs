/*
 * Request that uploads an array of queue messages together.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendRequest : BaseRequest
    {
        [DataMember]
        public QueueMessage[] Messages { get; set; }

        public SendRequest()
        { }
    }
}
