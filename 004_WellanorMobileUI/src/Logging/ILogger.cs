/*
 * Logging contract with four severity methods, each taking an optional exception, plus a settable
 * SeverityLevel and context properties for login data, server and device id. The log can be
 * cleared, exported as XML or text, or queried for its last event.
 */
using System;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;

namespace Wellanor.Mobile.UI.Logging
{
    public interface ILogger
    {
        SeverityLevel SeverityLevel
        {
            get;
            set;
        }

        LoginData LoginData
        {
            get;
            set;
        }

        ServerInfo ServerInfo
        {
            get;
            set;
        }

        string DeviceID
        {
            get;
            set;
        }

        void Debug(string msg, Exception exc = null);

        void Info(string msg, Exception exc = null);

        void Warn(string msg, Exception exc = null);

        void Error(string msg, Exception exc = null);

        void ClearLog();

        string GetAsXml();

        string GetAsText();

        LogEvent GetLastEvent();
    }
}
