using System;

namespace Wellanor.Mobile.UI
{
    /// <summary>
    /// A step of a running operation, with the text shown to the user.
    /// </summary>
    public class OperationProgressEventArgs : EventArgs
    {
        public string ProgressMessage { get; set; }
    }
}
