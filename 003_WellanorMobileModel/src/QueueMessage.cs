/*
 * Message routed through a queue. It adds the sender, the receivers, the queueing time, the
 * transaction that carried it and a read-only flag to the base message.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    [XmlInclude(typeof(ConfirmationMessage))]
    [XmlInclude(typeof(ChangeMessage))]
    public class QueueMessage : Message
    {
        public QueueMessage()
        { }

        [DataMember]
        public User Sender { get; set; }
        /// <summary>
        /// May list several receivers, and may be null.
        /// </summary>
        [DataMember]
        public User[] Receiver { get; set; }
        /// <summary>
        /// Omitted from the output while it is still default(DateTime).
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public DateTime QueuedTimestamp { get; set; }
        [DataMember]
        public MessageTransaction Transaction { get; set; }
        [DataMember]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Always returns a plain QueueMessage, so calling it through a QueueMessage reference on a
        /// subclass drops the subtype. The Receiver array is shared. Transaction, QueuedTimestamp
        /// and ReadOnly are not copied.
        /// </summary>
        public QueueMessage Clone()
        {
            QueueMessage message = new QueueMessage();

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
