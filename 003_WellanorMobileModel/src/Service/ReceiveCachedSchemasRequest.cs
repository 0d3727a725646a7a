/*
 * Request for cached schemas, carrying only the base fields.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveCachedSchemasRequest : BaseRequest
    {
        public ReceiveCachedSchemasRequest()
        {}
    }
}
