using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// A user of the mobility server. Password holds the hash from PasswordHasher; the keys the
    /// transport needs are derived from Name and Password.
    /// </summary>
    [DataContract]
    public class User
    {
        public User()
        { }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// PublicKey and SignKeyPair are recomputed on every read, so changing Name or Password
        /// changes both. A null Password hashes like an empty one.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Token sent with each request: the user name.
        /// </summary>
        public string Token => Name;

        /// <summary>
        /// Key of the secret box the server seals its replies with.
        /// </summary>
        public byte[] PublicKey => SHA256.HashData(Encoding.UTF8.GetBytes(Password ?? ""));

        /// <summary>
        /// Public half of the Ed25519 key pair the server signs its replies with.
        /// </summary>
        public byte[] SignPublicKey => SignKeyPair.PublicKey;

        /// <summary>
        /// SHA-256 yields the 32-byte seed Ed25519 takes. Name and Password are joined with no
        /// separator, so "ab"+"c" and "a"+"bc" give the same pair.
        /// </summary>
        public Sodium.KeyPair SignKeyPair => Sodium.PublicKeyAuth.GenerateKeyPair(SHA256.HashData(Encoding.UTF8.GetBytes(Name + Password)));
    }

    [DataContract]
    public class Identification : User
    {
        public Identification()
        { }
    }
}
