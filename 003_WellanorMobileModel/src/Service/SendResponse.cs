/*
 * Response returning the transaction that the sent messages were stored under.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public SendResponse()
        { }
    }
}
