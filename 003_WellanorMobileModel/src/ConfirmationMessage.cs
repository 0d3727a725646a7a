/*
 * Queue message that confirms an earlier transaction by carrying its MessageTransaction. Its Data
 * is only a placeholder element.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class ConfirmationMessage : QueueMessage
    {
        public ConfirmationMessage()
        {   }

        /// <summary>
        /// Stamps a fresh Guid and the local time. The transaction being confirmed is kept by
        /// reference.
        /// </summary>
        public ConfirmationMessage(MessageType messageType, User owner, MessageTransaction transaction)
        {
            this.Id = Guid.NewGuid();
            this.CreationTimestamp = DateTime.Now;
            this.Owner = owner;
            this.MessageType = messageType;
            this.ConfirmedTransaction = transaction;

            // Keeps Data a well-formed XML document even though a confirmation has no payload.
            this.Data = "<empty/>";
        }

        [DataMember]
        public MessageTransaction ConfirmedTransaction { get; set; }

        /// <summary>
        /// Copies the same fields as the other message clones, plus ConfirmedTransaction. The
        /// Receiver array and the transaction object are shared. Transaction, QueuedTimestamp and
        /// ReadOnly stay at their defaults.
        /// </summary>
        public ConfirmationMessage Clone()
        {
            var message = new ConfirmationMessage();

            message.Id = this.Id;
            message.CreationTimestamp = this.CreationTimestamp;
            message.Data = this.Data;
            message.MessageType = this.MessageType;
            message.Owner = this.Owner;
            message.Receiver = this.Receiver;
            message.Sender = this.Sender;
            message.SendConfirmation = this.SendConfirmation;
            message.ConfirmedTransaction = this.ConfirmedTransaction;

            return message;
        }
    }
}
