/*
 * Declares an exception type whose constructors only forward their arguments to System.Exception,
 * adding no state.
 */
using System;

namespace Wellanor.Mobile.UI.Exceptions
{
    public class XMLSchemaNullException : Exception
    {
        public XMLSchemaNullException() : base()
        {
        }

        public XMLSchemaNullException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException so its stack trace survives wrapping.
        /// </summary>
        public XMLSchemaNullException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
