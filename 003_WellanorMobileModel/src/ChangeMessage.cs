/*
 * Builds and applies XML change lists. A message's Data holds a changes root with change entries,
 * each pairing an XPath with a new text value. The constructor seeds an empty list, AddChange
 * appends entries by reparsing and rewriting Data, and ApplyChanges replays the list against the
 * Data of a Schema or another QueueMessage and returns the rewritten XML.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;


namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class ChangeMessage : QueueMessage
    {
        public ChangeMessage()
        { }

        /// <summary>
        /// Stamps a new Guid and the local time, then seeds Data with an empty changes root. An
        /// instance made with the parameterless constructor needs CreateXml before AddChange,
        /// because parsing null Data throws.
        /// </summary>
        public ChangeMessage(MessageType messageType, User owner)
        {
            this.Id = Guid.NewGuid();
            this.CreationTimestamp = DateTime.Now;
            this.Owner = owner;
            this.MessageType = messageType;

            CreateXml();
        }

        public void CreateXml()
        {
            Data = XDocument.Parse("<changes/>").ToString();
        }

        /// <summary>
        /// Reparses Data on every call and writes it back formatted. Both strings are stored as
        /// element text, so characters such as &lt; are escaped rather than read as markup.
        /// </summary>
        public void AddChange(string xpath, string value)
        {
            var doc = XDocument.Parse(this.Data);
            doc.Root.Add(new XElement("change", 
                                new XElement("xpath", xpath), 
                                new XElement("value", value)
                            ));
            this.Data = doc.ToString();
        }

        public Schema ApplyToSchema(Schema schema)
        {
            schema.Data = ChangeMessage.ApplyChanges(this.Data, schema.Data);

            return schema;
        }

        public QueueMessage ApplyToSchemaMessage(QueueMessage message)
        {
            message.Data = ChangeMessage.ApplyChanges(this.Data, message.Data);

            return message;
        }

        /// <summary>
        /// Applies the changes in document order to one parsed copy of sourceData, so a later
        /// change sees the earlier ones. Each XPath selects only its first matching element.
        /// Unmatched paths are skipped, and a match is rewritten only when its text differs.
        /// Example: a change with xpath /a/b and value 5 turns
        /// &lt;a&gt;&lt;b&gt;3&lt;/b&gt;&lt;/a&gt; into &lt;a&gt;&lt;b&gt;5&lt;/b&gt;&lt;/a&gt;.
        /// Assigning Value replaces any child elements of the match with plain text.
        /// </summary>
        public static string ApplyChanges(string changeData, string sourceData)
        {
            var doc = XDocument.Parse(sourceData);

            var changes = XDocument.Parse(changeData).Root.Elements("change");

            foreach(var change in changes)
            {
                var xpath = change.Element("xpath").Value;
                var xvalue = change.Element("value").Value;

                var current = doc.XPathSelectElement(xpath);
                if (current != null && !current.Value.Equals(xvalue))
                    current.Value = xvalue;
            }

            return doc.ToString();
        }

        /// <summary>
        /// Copies the Message fields plus Sender and Receiver. The Receiver array is shared, not
        /// duplicated. Transaction, QueuedTimestamp and ReadOnly stay at their defaults.
        /// </summary>
        public ChangeMessage Clone()
        {
            var message = new ChangeMessage();

            message.Id = this.Id;
            message.CreationTimestamp = this.CreationTimestamp;
            message.Data = this.Data;
            message.MessageType = this.MessageType;
            message.Owner = this.Owner;
            message.Receiver = this.Receiver;
            message.Sender = this.Sender;
            message.SendConfirmation = this.SendConfirmation;

            return message;
        }
    }
}
