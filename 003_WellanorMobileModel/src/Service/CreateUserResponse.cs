/*
 * Response returning the transaction created for the new user.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class CreateUserResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public CreateUserResponse(){}
    }
}
