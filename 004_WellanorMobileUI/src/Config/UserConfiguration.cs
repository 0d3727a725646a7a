/*
 * Holds the parsed per-user app configuration: app identity and version, log level, page names,
 * queues and each message type's queue, HTML pages, schema and message extensions, and background
 * tasks. UserConfigurationParser fills it, and QueueManager and SchemaManager look up queues and
 * extensions in it by message type.
 */
using System.Collections.Generic;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.UI.Extensions;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Web;

namespace Wellanor.Mobile.UI.Config
{
    public class UserConfiguration
    {
        /// <summary>
        /// These defaults apply when the configuration does not set them: an empty message-type
        /// map, a GPS threshold of 10 and Debug logging. The parser keeps the threshold of 10 when
        /// gpsthreshold is missing or not an integer.
        /// </summary>
        public UserConfiguration()
        {
            MessageTypes = new Dictionary<string, MessageType>();
            GpsMovementThreshold = 10;
            LogLevel = SeverityLevel.Debug;
        }
        public string Name { get; set; }
        public string Type { get; set; } = "BAR";

        public VersionInfo Version { get; set; }
        public SeverityLevel LogLevel { get; set; }
        public Dictionary<string, MessageType> MessageTypes { get; set; }

        public List<IBackgroundWorkerTask> BackgroundWorkerTasks = new List<IBackgroundWorkerTask>();

        public string StartPage { get; set; }
        public string CurrentPage { get; set; }
        public string ErrorPage { get; set; }
        public string LogPage { get; set; }
        public string InfoPage { get; set; }
        public string SavePicture { get; set; }
        public string CameraPackageName { get; set; }
        public string Orientation { get; set; }

        public Dictionary<MessageType, ISchemaExtension[]> SchemaExtensions = new Dictionary<MessageType, ISchemaExtension[]>();
        public Dictionary<MessageType, IMessageExtension[]> MessageExtensions = new Dictionary<MessageType, IMessageExtension[]>();

        /// <summary>
        /// A message type may map to null here when its configured queue name matched no entry in
        /// Queues.
        /// </summary>
        public Dictionary<MessageType, Queue> MessageQueues = new Dictionary<MessageType, Queue>();
        public List<Queue> Queues = new List<Queue>();

        public Dictionary<MessageType, HtmlPage[]> HtmlPages = new Dictionary<MessageType, HtmlPage[]>();


        /// <summary>
        /// Scans message types in dictionary order and returns the first whose page list holds a
        /// filename equal to the argument (ordinal, case-sensitive), or null when none matches.
        /// </summary>
        public MessageType GetMessageTypeByFilename(string filename)
        {
            foreach (var msgType in HtmlPages.Keys)
            {
                foreach (var page in HtmlPages[msgType])
                {
                    if (page.Filename.Equals(filename))
                    {
                        return msgType;
                    }
                }
            }
            return null;
        }

        public ConfigLoadingType LoadingType { get; set; }

        public int GpsMovementThreshold { get; set; }
    }
}
