/*
 * Response returning the requested Configuration, or carrying Info on failure.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class GetConfigurationResponse : BaseResponse
    {
        [DataMember]
        public Configuration Configuration { get; set; }

        public GetConfigurationResponse()
        { }
    }
}
