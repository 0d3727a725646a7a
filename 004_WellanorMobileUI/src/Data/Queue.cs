/*
 * Describes one message queue from the configuration: its name, its MaxItems limit and the
 * connection types it allows.
 */
using System.Collections.Generic;
using Wellanor.Mobile.UI.Utils;

namespace Wellanor.Mobile.UI.Data
{
    public class Queue
    {
        List<InternetConnectionType> connectionTypes = new List<InternetConnectionType>();

        public Queue(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public int MaxItems { get; set; }
        /// <summary>
        /// Returns the internal list itself, so callers such as the parser add connection types to
        /// it directly.
        /// </summary>
        public List<InternetConnectionType> ConnectionTypes
        {
            get
            {
                return connectionTypes;
            }
        }
    }
}
