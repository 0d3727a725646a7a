/*
 * Request that submits a new Identification alongside the caller's own credentials.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class CreateIdentificationRequest : BaseRequest
    {
        [DataMember]
        public Identification NewIdentification { get; set; }

        public CreateIdentificationRequest(){}
    }
}
