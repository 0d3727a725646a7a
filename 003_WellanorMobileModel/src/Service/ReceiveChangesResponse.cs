/*
 * Response returning pending ChangeMessages, which are applied to schemas through ApplyToSchema.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveChangesResponse : BaseResponse
    {
        [DataMember]
        public ChangeMessage[] ChangeMessages { get; set; }

        public ReceiveChangesResponse()
        { }
    }
}
