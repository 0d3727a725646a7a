/*
 * Request for queued messages, carrying only the base fields.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveRequest : BaseRequest
    {
        public ReceiveRequest()
        {}
    }
}
