/*
 * Loads and parses the user's XML configuration into a UserConfiguration. Load first tries to
 * download a zipped configuration and hand it to the storage provider, falling back to what
 * storage already holds. It then reads the XML from storage, parses it and raises
 * OnConfigurationLoaded before returning. Parse builds the queues before the message types because
 * each message type looks up its queue by name, and it creates extension and background-task
 * objects by reflection from class names in the XML.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Exceptions;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Web;
using Unity;
using Wellanor.Mobile.UI.Extensions;
using Wellanor.Mobile.UI.Utils;
using Wellanor.Mobile.UI.Data;

namespace Wellanor.Mobile.UI.Config
{
    public class UserConfigurationParser
    {
        
        public event EventHandler<ConfigurationEventArgs> OnConfigurationLoaded;

        private IMobilityStorageProvider storageProvider;
        private TransferHandler transfer;
        private ServerInfo serverInfo;
        private ILogger log;

        /// <summary>
        /// The storage provider and logger are resolved from the container here, so both must be
        /// registered before the parser is created.
        /// </summary>
        public UserConfigurationParser(UnityContainer container, ServerInfo serverInfo, TransferHandler transfer)
        {
            this.transfer = transfer;
            this.serverInfo = serverInfo;
            
            storageProvider = container.Resolve<IMobilityStorageProvider>();
            log = container.Resolve<ILogger>();
        }

        /// <summary>
        /// Same as Load(context, false), which tries the server first.
        /// </summary>
        public async Task<UserConfiguration> Load(UserContext context)
        {
            return await Load(context, false);
        }

        public async Task<UserConfiguration> Load(UserContext context, bool fromLocalStorage)
        {
            // Records where the configuration came from: Server after a non-empty download,
            // LocalStorage when the download failed or was empty, ForceLocalStorage when the
            // caller skipped the server.
            ConfigLoadingType type = ConfigLoadingType.Server;

            if (fromLocalStorage)
            {
                type = ConfigLoadingType.ForceLocalStorage;
            }

            if (!fromLocalStorage)
            {
                byte[] zipData = null;

                // Any failure while fetching, including a null handler or configuration, is
                // swallowed and treated as no data, so an offline start still reads the stored
                // configuration.
                try
                {
                    var configHandler = await transfer.GetConfigurationAsync();
                    zipData = configHandler.Configuration.Data;
                }
                catch
                {
                }

                if (zipData != null && zipData.Length > 0)
                {
                    log.Info("Configuration updated from server");
                    // The downloaded archive is handed to storage before ReadConfig runs, so the
                    // read below sees whatever this call prepares.
                    storageProvider.PrepareUserStorage(serverInfo, transfer.User, zipData);
                }
                else
                {
                    type = ConfigLoadingType.LocalStorage;
                }
            }

            XDocument config = null;
            try
            {
                // Any failure reading or parsing the stored XML is replaced by a plain Exception
                // with a fixed message.
                config = XDocument.Parse(storageProvider.ReadConfig(serverInfo, transfer.User));
            }
            catch
            {
                throw new Exception("Keine Konfiguration vorhanden.");
            }
            log.Info("Configuration loaded");

            UserConfiguration userConfig = null;
            try
            {
                // LoadingType is set here because Parse builds a new UserConfiguration that knows
                // nothing of the download outcome.
                userConfig = Parse(context, config);
                userConfig.LoadingType = type;
                log.Info(string.Format("Configuration parsed, App {0} Version {1}", userConfig.Name, userConfig.Version.Version));
            }
            catch (ConfigurationParserException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing element or a bad enum name, becomes a
                // ConfigurationParserException carrying its message; parser exceptions are
                // rethrown as they are.
                throw new ConfigurationParserException("Error parsing configuration: " + ex.Message);
            }

            // Raised only after a successful parse, with the same configuration object that is
            // returned.
            OnConfigurationLoaded?.Invoke(this, new ConfigurationEventArgs(userConfig, type));
            return userConfig;
        }


        private UserConfiguration Parse(UserContext context, XDocument configXml)
        {
            // Both app and defaults are required; if either is missing, the element lookups below
            // throw NullReferenceException, which Load wraps.
            var app = configXml.Root.Element("app");
            var defaults = configXml.Root.Element("defaults");

            // name, version, loglevel, startpage, errorpage, logpage and infopage are required,
            // while savepic, cameraName and orientation become null when absent. loglevel must
            // name a SeverityLevel member (or its number), and version needs at least three
            // numeric parts.
            UserConfiguration config = new UserConfiguration()
            {
                Name = app.Element("name").Value,
                Version = new VersionInfo(app.Element("version").Value),
                LogLevel = (SeverityLevel)(Enum.Parse(typeof(SeverityLevel), app.Element("loglevel").Value)),
                StartPage = defaults.Element("startpage").Value,
                ErrorPage = defaults.Element("errorpage").Value,
                LogPage = defaults.Element("logpage").Value,
                InfoPage = defaults.Element("infopage").Value,
                SavePicture = defaults.Element("savepic")?.Value,
                CameraPackageName = defaults.Element("cameraName")?.Value,
                Orientation = defaults.Element("orientation")?.Value
            };

            // Any missing or non-integer gpsthreshold leaves the constructor default of 10.
            try
            {
                config.GpsMovementThreshold = int.Parse(defaults.Element("gpsthreshold").Value);
            }
            catch { }

            // Queues are built first so the message loop below can resolve each message's queue by
            // name; each queue requires name and an integer maxitems.
            foreach (var queue in configXml.Root.Elements("queue"))
            {
                var cfgqueue = new Queue(queue.Element("name").Value)
                {
                    MaxItems = int.Parse(queue.Element("maxitems").Value)
                };

                foreach (var connType in queue.Elements("connectiontype"))
                {
                    InternetConnectionType connTypeParsed = InternetConnectionType.None;
                    // Values that do not parse as InternetConnectionType are skipped, so a queue
                    // may end with no connection types.
                    if (Enum.TryParse<InternetConnectionType>(connType.Value, out connTypeParsed))
                    {
                        cfgqueue.ConnectionTypes.Add(connTypeParsed);
                    }
                }

                config.Queues.Add(cfgqueue);
            }

            foreach (var messageElement in configXml.Root.Elements("message"))
            {
                var type = new MessageType()
                {
                    Name = messageElement.Element("messagetype").Value,
                    Owner = new User()
                    {
                        Name = messageElement.Element("owner").Value
                    }
                };
                // A repeated messagetype name makes Add throw, which fails the whole parse.
                config.MessageTypes.Add(type.Name, type);

                // SingleOrDefault yields null when no queue has that name, and that null is stored
                // as the mapping; it throws when two queues share the name, and a missing queue
                // element throws as well.
                var queue = config.Queues.SingleOrDefault(p => p.Name.Equals(messageElement.Element("queue").Value));
                config.MessageQueues.Add(type, queue);

                // Elements never returns null, so this test only checks that an html element
                // exists; one with no file children still stores an empty page array.
                if (messageElement.Element("html")?.Elements("file") != null)
                {
                    var pages = new System.Collections.Generic.List<HtmlPage>();

                    foreach (var xmlPage in messageElement.Element("html")?.Elements("file"))
                    {
                        HtmlPage page = new HtmlPage()
                        {
                            Filename = xmlPage.Value
                        };
                        pages.Add(page);
                    }
                    config.HtmlPages.Add(type, pages.ToArray());
                }

                // As with html, an empty schemaextensions element yields an empty extension array.
                if (messageElement.Element("schemaextensions")?.Elements("classname") != null)
                {
                    var extensions = new System.Collections.Generic.List<ISchemaExtension>();

                    foreach (var xmlExtension in messageElement.Element("schemaextensions")?.Elements("classname"))
                    {
                        // Class names have '.UWP.' rewritten to '.UI.' before lookup. Type.GetType
                        // without an assembly-qualified name searches only the calling assembly
                        // and the core library, and an unresolved name returns null, which makes
                        // CreateInstance throw. Each class needs a public parameterless
                        // constructor and must implement ISchemaExtension, since the cast result
                        // is used without a check.
                        var assemblyType = Type.GetType(xmlExtension.Value.Replace(".UWP.", ".UI."));
                        var extension = Activator.CreateInstance(assemblyType);
                        if(extension != null)
                        {
                            var extensionImpl = extension as ISchemaExtension;
                            extensionImpl.Context = context;
                            extensions.Add(extensionImpl);
                        }
                    }
                    config.SchemaExtensions.Add(type, extensions.ToArray());
                }

                if (messageElement.Element("messageextensions")?.Elements("classname") != null)
                {
                    var extensions = new System.Collections.Generic.List<IMessageExtension>();

                    foreach (var xmlExtension in messageElement.Element("messageextensions")?.Elements("classname"))
                    {
                        // Resolved and instantiated the same way as schema extensions; the class
                        // must implement IMessageExtension.
                        var assemblyType = Type.GetType(xmlExtension.Value.Replace(".UWP.", ".UI."));
                        var extension = Activator.CreateInstance(assemblyType);
                        if (extension != null)
                        {
                            var extensionImpl = extension as IMessageExtension;
                            extensionImpl.Context = context;
                            extensions.Add(extensionImpl);
                        }
                    }
                    config.MessageExtensions.Add(type, extensions.ToArray());

                }
            }

            // A backgroundworker element is required: when it is absent the null-conditional
            // yields null, the foreach throws NullReferenceException, and Load wraps it.
            foreach (var task in configXml.Root.Element("backgroundworker")?.Elements("task"))
            {
                var assemblyType = Type.GetType(task.Element("classname").Value.Replace(".UWP.",".UI."));
                var taskType = Activator.CreateInstance(assemblyType);
                // Unlike extensions, an object that is not an IBackgroundWorkerTask is skipped
                // silently; interval must be an integer and processtype a ProcessType name.
                if (taskType != null && taskType is IBackgroundWorkerTask)
                {
                    (taskType as IBackgroundWorkerTask).Interval = int.Parse(task.Element("interval").Value);
                    (taskType as IBackgroundWorkerTask).ProcessType = (ProcessType)Enum.Parse(typeof(ProcessType), task.Element("processtype").Value);
                    config.BackgroundWorkerTasks.Add(taskType as IBackgroundWorkerTask);
                }
            }
            return config;
        }

        /// <summary>
        /// Event payload for OnConfigurationLoaded, carrying the parsed configuration and where it
        /// was loaded from.
        /// </summary>
        public class ConfigurationEventArgs : EventArgs
        {
            public ConfigurationEventArgs(UserConfiguration configuration, ConfigLoadingType loadingType)
            {
                this.Configuration = configuration;
                LoadingType = loadingType;
            }

            public UserConfiguration Configuration { get; set; }
            public ConfigLoadingType LoadingType { get; set; }
        }
    }
}
