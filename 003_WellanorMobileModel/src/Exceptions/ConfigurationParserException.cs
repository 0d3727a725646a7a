/*
 * Exception type that carries only a message, for configuration parsing errors.
 */
using System;

namespace Wellanor.Mobile.Model.Exceptions
{
    public class ConfigurationParserException : Exception
    {
        public ConfigurationParserException(string message) : base(message)
        { }
    }
}
