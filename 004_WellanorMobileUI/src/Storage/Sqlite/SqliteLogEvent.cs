/*
 * A log entry row that adds the server's description to LogEvent. The copying constructor fills it
 * from a LogEvent and a ServerInfo that may be null.
 */
using SQLite;

using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Storage.Sqlite
{
    public class SqliteLogEvent : LogEvent
    {
        public SqliteLogEvent()
        {
        }

        public SqliteLogEvent(ServerInfo serverInfo, LogEvent logEvent)
        {
            // Without a ServerInfo, the row is filed under the fixed description Info, so it is
            // only returned by a query for that description.
            if (serverInfo != null)
            {
                Server = serverInfo.Description;
            }
            else
            {
                // set special description
                Server = "Info";
            }

            DeviceId = logEvent.DeviceId;
            Username = logEvent.Username;
            Identification = logEvent.Identification;
            Timestamp = logEvent.Timestamp;
            Severity = logEvent.Severity;
            Category = logEvent.Category;
            Message = logEvent.Message;
            StackTrace = logEvent.StackTrace;
        }

        public string Server { get; set; }
    }
}
