/*
 * Queued message row, keyed by server description, user, queue and message ID, with the
 * XML-serialized message in Data.
 */
using System;
using System.Collections.Generic;

namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteMessage
    {
        public string Server { get; set; }

        public Guid MessageId { get; set; }

        public string User { get; set; }

        public string Queue { get; set; }

        public byte[] Data { get; set; }
    }
}
