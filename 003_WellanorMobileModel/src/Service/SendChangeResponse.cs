/*
 * Response returning the transaction that the sent changes were stored under.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendChangeResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public SendChangeResponse()
        { }
    }
}
