/*
 * Response returning the transaction created for a new identification.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class CreateIdentificationResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public CreateIdentificationResponse() { }
    }
}
