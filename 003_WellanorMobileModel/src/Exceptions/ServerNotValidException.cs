/*
 * Exception type that carries only a message, for an invalid server.
 */
using System;

namespace Wellanor.Mobile.Model.Exceptions
{
    public class ServerNotValidException : Exception
    {
        public ServerNotValidException(string message) : base(message)
        {}
    }
}
