/*
 * Response returning an array of schemas, which may be empty or null.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveCachedSchemasResponse : BaseResponse
    {
        [DataMember]
        public Schema[] Schemas { get; set; }

        public ReceiveCachedSchemasResponse()
        { }
    }
}
