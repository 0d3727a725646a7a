/*
 * Update check request carrying only the base request fields.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class CheckUpdateRequest : BaseRequest
    {
        public CheckUpdateRequest() { }
    }
}
