/*
 * Wraps a Guid naming one transaction. Responses return it, and confirmations refer back to it.
 */
using System;
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class MessageTransaction
    {

        public MessageTransaction()
        { }

        public MessageTransaction(Guid id)
        {
            Id = id;
        }

        [DataMember]
        public Guid Id { get; set; }
    }
}
