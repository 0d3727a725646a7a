/*
 * Response to a log upload with no fields beyond the base.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class SendLogResponse : BaseResponse
    {
        public SendLogResponse()
        {
        }
    }
}
