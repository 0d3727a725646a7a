using System.Runtime.Serialization;
using Wellanor.Mobile.Model.Exceptions;

namespace Wellanor.Mobile.Model.Service
{
    /// <summary>
    /// Every response carries ExceptionInfo, which is set when the call failed.
    /// </summary>
    [DataContract]
    public class BaseResponse
    {
        public BaseResponse()
        {}

        [DataMember]
        public ExceptionInfo ExceptionInfo { get; set; }
        
    }
}
