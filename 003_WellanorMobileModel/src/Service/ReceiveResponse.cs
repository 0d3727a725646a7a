/*
 * Response returning an array of queued messages for the caller.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveResponse : BaseResponse
    {
        [DataMember]
        public QueueMessage[] Messages { get; set; }

        public ReceiveResponse()
        {}
    }
}
