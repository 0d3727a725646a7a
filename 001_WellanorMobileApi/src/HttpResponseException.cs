using System;

namespace Wellanor.Mobile.Api
{
    /// <summary>
    /// A call to the mobility server failed: the server's error message, its details and code.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public string Error { get; set; }
        public string Details { get; set; }
        public int ErrorCode { get; set; }

        /// <summary>
        /// Message returns only the server's error text; Details and ErrorCode must be read
        /// separately.
        /// </summary>
        public override string Message => Error;
    }
}
