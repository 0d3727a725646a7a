using System.Runtime.Serialization;
using Wellanor.Mobile.Model.Exceptions;

namespace Wellanor.Mobile.Model.Service
{
    /// <summary>
    /// Every response carries Info, which is set when the call failed, and the server's signature.
    /// </summary>
    [DataContract]
    public class BaseResponse
    {
        public BaseResponse()
        {}

        [DataMember]
        public ExceptionInfo Info { get; set; }

        [DataMember]
        public byte[] ResponseSignature { get; set; }
    }
}
