/*
 * Request that looks up a device by its DeviceId string.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class GetDeviceRequest : BaseRequest
    {
        [DataMember]
        public string DeviceId { get; set; }

        public GetDeviceRequest()
        { }
    }
}
