/*
 * Request for pending change messages, with only the base fields.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class ReceiveChangesRequest : BaseRequest
    { }
}
