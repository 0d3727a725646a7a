/*
 * Names a kind of message. Equality and hashing follow Name only, and Owner plays no part.
 */
using System;
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model
{
    [DataContract]
    public class MessageType
    {
        /// <summary>
        /// Name value for free-text messages.
        /// </summary>
        public const string TYPE_FREETEXT = "freetext";

        public MessageType()
        { }

        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public User Owner { get; set; }

        /// <summary>
        /// Equal when both Names are non-empty and match in a case-sensitive comparison. Otherwise
        /// it falls back to reference equality, so two types with null names are equal only if they
        /// are the same object.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is MessageType)
            {
                var type = obj as MessageType;

                if (!String.IsNullOrEmpty(type.Name) && !String.IsNullOrEmpty(this.Name) && type.Name.Equals(this.Name))
                    return true;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (this.Name != null)
                return this.Name.GetHashCode();

            return base.GetHashCode();
        }
    }
}
