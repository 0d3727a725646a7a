/*
 * Request that uploads confirmations of transactions received earlier.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendConfirmationRequest : BaseRequest
    {
        [DataMember]
        public ConfirmationMessage[] ConfirmationMessages { get; set; }

        public SendConfirmationRequest()
        { }
    }
}
