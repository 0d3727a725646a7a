/*
 * Base message shared by every queued, change and confirmation message: an id, an owner, a type, a
 * Data string and a confirmation flag.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// XmlInclude lets XmlSerializer accept these derived types wherever a Message is declared.
    /// </summary>
    [DataContract]
    [XmlInclude(typeof(ChangeMessage))]
    [XmlInclude(typeof(QueueMessage))]
    [XmlInclude(typeof(ConfirmationMessage))]
    public class Message
    {
        public Message()
        { }

        /// <summary>
        /// Assigns a new Guid and the local, not UTC, creation time.
        /// </summary>
        public Message(MessageType messageType, User owner)
        {
            this.Id = Guid.NewGuid();
            this.CreationTimestamp = DateTime.Now;
            this.MessageType = messageType;
            this.Owner = owner;
        }

        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public User Owner { get; set; }
        [DataMember]
        public string Data { get; set; }
        [DataMember]
        public MessageType MessageType { get; set; }
        /// <summary>
        /// Left out of the output while it still holds default(DateTime).
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public DateTime CreationTimestamp { get; set; }
        [DataMember]
        public bool SendConfirmation { get; set; }
    }
}
