using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    /// <summary>
    /// Common request fields; Device is optional, every other member is expected.
    /// </summary>
    [DataContract]
    public class BaseRequest
    {
        public BaseRequest()
        {}

        [DataMember]
        public User User { get; set; }

        [DataMember]
        public Identification Identification { get; set; }

        [DataMember(IsRequired = false)]
        public Device Device { get; set; }

        [DataMember]
        public string UserToken { get; set; }

        /// <summary>
        /// A fresh random nonce per request; the server seals its reply with it.
        /// </summary>
        [DataMember]
        public byte[] RequestNonce { get; set; } = System.Security.Cryptography.RandomNumberGenerator.GetBytes(24);
    }
}
