/*
 * Request that uploads schemas, each wrapped as a QueueMessage.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendSchemaRequest : BaseRequest
    {
        [DataMember]
        public QueueMessage[] Schemas { get; set; }

        public SendSchemaRequest()
        { }
    }
}
