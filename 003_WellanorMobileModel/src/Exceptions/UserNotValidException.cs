/*
 * Exception type that carries only a message, for an invalid user.
 */
using System;

namespace Wellanor.Mobile.Model.Exceptions
{
    public class UserNotValidException : Exception
    {
        public UserNotValidException(string message) : base(message)
        { }
    }
}
