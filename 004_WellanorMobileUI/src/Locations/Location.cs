/*
 * An immutable position fix that renders itself as a small loc XML element. It can also append
 * that element to a message whose Data already holds an XML document.
 */
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Data;

using System;
using System.Xml;
using System.Xml.Linq;

namespace Wellanor.Mobile.UI.Locations
{
    public class Location : ISimpleXmlMessage
    {
        public const string MESSAGETYPENAME = "wellanor.location.v1.0";

        public Location(double latitude, double longitude, DateTime timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public DateTime Timestamp { get; }

        public XDocument GetXmlDocument()
        {
            // Values go through XmlConvert, so the doubles and the timestamp are written in XML
            // formats instead of the current culture's number and date formats.
            var doc = new XDocument(new XElement("loc", new XElement("lat", XmlConvert.ToString(Latitude)), new XElement("lng", XmlConvert.ToString(Longitude)), new XElement("timestamp", XmlConvert.ToString(this.Timestamp))));

            return doc;
        }

        public string GetMessageTypeName()
        {
            return MESSAGETYPENAME;
        }

        public void ExtendMessage(Message message)
        {
            // message.Data must already be a parseable XML document with a root element. The loc
            // element is added as the root's last child, and Data is replaced with the
            // re-serialized text.
            var doc = XDocument.Parse(message.Data);
            doc.Root.Add(GetXmlDocument().Root);
            message.Data = doc.ToString();
        }
    }
}
