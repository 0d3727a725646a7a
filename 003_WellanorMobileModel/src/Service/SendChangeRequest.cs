/*
 * Request that uploads one or more ChangeMessages in a single call.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendChangeRequest : BaseRequest
    {
        [DataMember]
        public ChangeMessage[] ChangeMessages { get; set; }

        public SendChangeRequest()
        { }
    }
}
