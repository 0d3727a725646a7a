using System;

namespace Wellanor.Mobile.Model
{
    /// <summary>
    /// One entry of the app's log.
    /// </summary>
    public class LogEvent
    {
        public string DeviceId { get; set; }
        public string Username { get; set; }
        public string Identification { get; set; }
        public DateTime Timestamp { get; set; }
        public SeverityLevel Severity { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
    }
}
