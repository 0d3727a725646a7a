/*
 * Response returning the ConfirmationMessages that are waiting for the caller.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveConfirmationResponse : BaseResponse
    {
        [DataMember]
        public ConfirmationMessage[] ConfirmationMessages { get; set; }

        public ReceiveConfirmationResponse()
        { }
    }
}
