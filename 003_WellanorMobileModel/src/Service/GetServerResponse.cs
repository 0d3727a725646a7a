/*
 * Response returning a ServerInfo for the called server.
 */
using System.Runtime.Serialization;

namespace Wellanor.Mobile.Model.Service
{
    [DataContract]
    public class GetServerResponse : BaseResponse
    {
        [DataMember]
        public ServerInfo Server { get; set; }

        public GetServerResponse() { }
    }
}
