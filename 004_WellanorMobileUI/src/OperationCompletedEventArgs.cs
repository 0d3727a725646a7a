using System;

namespace Wellanor.Mobile.UI
{
    /// <summary>
    /// The end of an operation and whether it succeeded.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        public OperationCompletedEventArgs(bool successful)
        {
            Successful = successful;
        }

        /// <summary>
        /// Set once in the constructor; handlers cannot change it.
        /// </summary>
        public bool Successful { get; }
    }
}
