/*
 * A logger that filters calls by a configured severity and writes each accepted entry through an
 * ILogStorageProvider. Each entry is stamped with the device ID and the current login's user and
 * identification. Reading and clearing go back to the same storage, keyed by ServerInfo, so
 * LoginData, ServerInfo and DeviceID need to be set before logging for entries to be tagged and
 * found again. Stored entries are read back as semicolon-separated lines, either wrapped in XML
 * message elements or as plain text.
 */
using System;
using System.Text;
using System.Xml.Linq;

using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;

namespace Wellanor.Mobile.UI.Logging.Sqlite
{
    public class SqliteLogger : ILogger
    {
        private ILogStorageProvider storage;

        public SqliteLogger(ILogStorageProvider storage)
        {
            this.storage = storage;
            // The level starts at Debug, so Debug calls pass their check until the level is
            // changed.
            SeverityLevel = SeverityLevel.Debug;
        }

        public LoginData LoginData { get; set; }

        public ServerInfo ServerInfo { get; set; }

        public string DeviceID { get; set; }

        public SeverityLevel SeverityLevel { get; set; }

        public void Debug(string msg, Exception exc = null)
        {
            // A call is kept when the configured level compares less than or equal to the call's
            // own level, using the enum's values; the same test guards all four methods.
            if (SeverityLevel <= SeverityLevel.Debug)
            {
                Log(SeverityLevel.Debug, msg, exc);
            }
        }

        public void Info(string msg, Exception exc = null)
        {
            if (SeverityLevel <= SeverityLevel.Info)
            {
                Log(SeverityLevel.Info, msg, exc);
            }
        }

        public void Warn(string msg, Exception exc = null)
        {
            if (SeverityLevel <= SeverityLevel.Warn)
            {
                Log(SeverityLevel.Warn, msg, exc);
            }
        }

        public void Error(string msg, Exception exc = null)
        {
            if (SeverityLevel <= SeverityLevel.Error)
            {
                Log(SeverityLevel.Error, msg, exc);
            }
        }

        public void ClearLog()
        {
            storage.ClearLog(ServerInfo);
        }

        public string GetAsXml()
        {
            XDocument document = new XDocument(new XElement("logfile"));

            foreach (var le in storage.GetLogEvents(this.ServerInfo))
            {
                // The timestamp format has its own semicolon between date and time, so each line
                // has seven semicolon-separated fields, not six. The ff part gives hundredths of a
                // second.
                string logMessage = String.Format("{0};{1};{2};{3};{4};{5}", le.Timestamp.ToString("yy-MM-dd;HH:mm:ss,ff"), le.DeviceId, le.Username, le.Identification, le.Severity.ToString(), le.Message);
                document.Root.Add(new XElement("message", logMessage));
            }

            return document.ToString();
        }

        public string GetAsText()
        {
            StringBuilder stb = new StringBuilder();

            foreach (var le in storage.GetLogEvents(this.ServerInfo))
            {
                // Same line layout as GetAsXml, with one entry per text line instead of one
                // message element.
                stb.AppendLine(String.Format("{0};{1};{2};{3};{4};{5}", le.Timestamp.ToString("yy-MM-dd;HH:mm:ss,ff"), le.DeviceId, le.Username, le.Identification, le.Severity.ToString(), le.Message));

            }

            return stb.ToString();
        }

        public LogEvent GetLastEvent()
        {
           return this.storage.GetLastEvent();            
        }

        /// <summary>
        /// The timestamp is local time. With an exception, its message is appended to msg after a
        /// colon and its stack trace is stored separately. A null LoginData leaves the user and
        /// identification fields null.
        /// </summary>
        private void Log(SeverityLevel severityLevel, string msg, Exception exc = null)
        {
            LogEvent logEvent = new LogEvent
            {
                Timestamp = DateTime.Now,
                DeviceId = this.DeviceID,
                Identification = this.LoginData?.Identification,
                Username = this.LoginData?.Username,
                Severity = severityLevel,
                Message = exc == null ? msg : String.Format("{0}: {1}", msg, exc?.Message),
                StackTrace = exc?.StackTrace
            };

            // ServerInfo is passed through unchanged, so the storage provider decides how a null
            // ServerInfo is filed.
            storage.WriteLogEvent(ServerInfo, logEvent);
        }
    }
}
