/*
 * Holds the fields of a login QR payload and converts them to and from JSON with
 * DataContractJsonSerializer. QrData writes the object as a UTF-8 JSON string, and FromData parses
 * such a string back. No DataMember sets a Name, so the JSON keys are the property names.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Api
{
    [DataContract]
    public class QrCodeLogin
    {
        /// <summary>
        /// EmitDefaultValue = false drops a member that equals its default, so null strings and
        /// false flags are left out of QrData. Because IsRequired is false, FromData leaves absent
        /// members at those same defaults, so a round trip keeps them.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Server { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Username { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string UsernameHash { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool ClearUsername { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Identification { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string IdentificationHash { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool ClearIdentification { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool Login { get; set; }

        public string QrData
        {
            get
            {
                var ser = new DataContractJsonSerializer(this.GetType());
                var stream = new MemoryStream();
                ser.WriteObject(stream, this);
                var jsonFormattedString = stream.ToArray();
                return Encoding.UTF8.GetString(jsonFormattedString, 0, jsonFormattedString.Length);
            }
        }

        public static QrCodeLogin FromData(string data)
        {
            var ser = new DataContractJsonSerializer(typeof(QrCodeLogin));
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            // Malformed JSON makes ReadObject throw rather than return null.
            return ser.ReadObject(stream) as QrCodeLogin;
        }
    }
}
