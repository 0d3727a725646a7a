/*
 * Holds a schema document as XML text with its type, owner and receive date. ChangeMessage
 * rewrites its Data.
 */
using System;

namespace Wellanor.Mobile.Model
{
    public class Schema
    {
        public String Data { get; set; }
        public MessageType MessageType { get; set; }
        public User Owner { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays default(DateTime) until assigned.
        /// </summary>
        public DateTime ReceivingDate { get; set; }

        public Schema()
        {}
        public Schema(MessageType messageType, User owner)
        {
            this.MessageType = messageType;
            this.Owner = owner;
        }

        /// <summary>
        /// Shallow copy: Data is an immutable string, and the MessageType instance is shared with
        /// the clone.
        /// </summary>
        public Schema Clone()
        {
            var schema = new Schema();
            schema.Data = Data;
            schema.MessageType = MessageType;
            schema.Owner = Owner;
            schema.ReceivingDate = ReceivingDate;

            return schema;
        }
    }
}
