/*
 * Response returning the transaction that the uploaded schemas were stored under.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendSchemaResponse : BaseResponse
    {
        [DataMember]
        public MessageTransaction Transaction { get; set; }

        public SendSchemaResponse()
        { }
    }
}
