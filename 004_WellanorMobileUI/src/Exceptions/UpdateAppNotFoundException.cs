/*
 * Exception type derived from NullReferenceException, so any catch for that base type also catches
 * it; both constructors pass their arguments straight to the base.
 */
using System;

namespace Wellanor.Mobile.UI.Exceptions
{
    public class UpdateAppNotFoundException : NullReferenceException
    {
        public UpdateAppNotFoundException(string message)
            : base(message)
        {
        }

        public UpdateAppNotFoundException(string message, System.Exception inner)
        : base(message, inner)
        {
        }
    }
}
