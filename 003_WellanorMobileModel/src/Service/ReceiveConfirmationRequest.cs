/*
 * Request for pending confirmations, carrying only the base fields.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveConfirmationRequest : BaseRequest
    {

        public ReceiveConfirmationRequest()
        { }
    }
}
