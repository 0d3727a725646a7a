/*
 * Stores log events per ServerInfo, returns or clears them by server, and offers a GetLastEvent
 * that takes no server.
 */
using System.Collections.Generic;
using Wellanor.Mobile.Model;

namespace Wellanor.Mobile.UI.Logging
{
    public interface ILogStorageProvider
    {
        void WriteLogEvent(ServerInfo serverInfo, LogEvent logEvent);
        IList<LogEvent> GetLogEvents(ServerInfo serverInfo);
        void ClearLog(ServerInfo serverInfo);

        LogEvent GetLastEvent();
    }
}
