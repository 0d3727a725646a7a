/*
 * Request that submits a new User alongside the caller's credentials.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class CreateUserRequest : BaseRequest
    {
        [DataMember]
        public User NewUser { get; set; }

        public CreateUserRequest(){}
    }
}
