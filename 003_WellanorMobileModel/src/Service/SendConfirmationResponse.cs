/*
 * Response returning the transaction under which the confirmations were recorded.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendConfirmationResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public SendConfirmationResponse()
        { }
    }
}
