/*
 * Response carrying a device id string and nothing more.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class GetDeviceResponse : BaseResponse
    {
        [DataMember]
        public string DeviceId { get; set; }

        public GetDeviceResponse()
        { }
    }
}
