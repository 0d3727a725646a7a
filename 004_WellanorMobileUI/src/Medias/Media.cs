/*
 * A picture payload that renders itself as a pic XML element with the reference, order line,
 * Base64 image bytes and timestamp, and that reports its fixed message type name.
 */
using System;

using Newtonsoft.Json;

using System.Xml;
using System.Xml.Linq;

namespace Wellanor.Mobile.UI.Medias
{
    public class Media : Data.ISimpleXmlMessage
    {
        public const string MESSAGETYPENAME = "wellanor.picture.v1.0";

        public string Reference { get; set; }

        public string OrderLineNo { get; set; }

        public byte[] Data { get; set; }

        public string MimeType { get; set; }

        public DateTime Timestamp { get; set; }

        public XDocument GetXmlDocument()
        {
            // Data must be non-null, because Convert.ToBase64String throws on null. MimeType is
            // not written into the XML.
            var doc = new XDocument(new XElement("pic", new XElement("ref", Reference), new XElement("orderLineNo", OrderLineNo), new XElement("data", Convert.ToBase64String(Data)), new XElement("timestamp", XmlConvert.ToString(this.Timestamp))));

            return doc;
        }

        public string GetMessageTypeName()
        {
            return MESSAGETYPENAME;
        }
    }
}
