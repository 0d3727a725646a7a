/*
 * A lock record whose string properties can go to JSON, while the raw Data bytes are excluded from
 * JSON by JsonIgnore. GetXmlDocument writes only Id and the Base64 form of Data, so none of the
 * other properties reach the message XML.
 */
using System;

using Newtonsoft.Json;

using System.Xml.Linq;

namespace Wellanor.Mobile.UI.SecLock
{
    public class SecLockData : Data.ISimpleXmlMessage
    {
        public const string MESSAGETYPENAME = "wellanor.lockdata.v1.0";

        public string Id { get; set; }
        public string LocationNo { get; set; }
        public string MaterialNo { get; set; }
        public string ProtectionClass { get; set; }
        public string Status { get; set; }

        public string EquipmentNo { get; set; }
        public string CustomerId { get; set; }

        public string SoftwareVersion { get; set; }
        public string SoftwareVersionFormatted { get; set; }
        public string HardwareVersion { get; set; }
        public string HardwareVersionFormatted { get; set; }

        public string LowBattery { get; set; }
        public string BatteryRestCapacity { get; set; }

        [JsonIgnore]
        public byte[] Data { get; set; }

        /// <summary>
        /// Exception is initialised to an empty string, so it is not null unless a caller sets it
        /// to null.
        /// </summary>
        public string Exception { get; set; } = "";

        public XDocument GetXmlDocument()
        {
            // Data must be set before this call, because a null array makes Convert.ToBase64String
            // throw.
            var doc = new XDocument(new XElement("lock", new XElement("ref", Id), new XElement("data", Convert.ToBase64String(Data))));

            return doc;
        }

        public string GetMessageTypeName()
        {
            return MESSAGETYPENAME;
        }
    }
}
