/*
 * Tells OnDataReceived handlers whether a SchemaManager update came from a schema message or from
 * a cached schema.
 */
using System;

namespace Wellanor.Mobile.UI.Data
{
    public class DataReceivedEventArgs : EventArgs
    {
        public DataReceivedEventArgs(DataReceivedType dataReceivedBy)
        {
            DataReceivedBy = dataReceivedBy;
        }

        public DataReceivedType DataReceivedBy { get; set; }
    }
}
