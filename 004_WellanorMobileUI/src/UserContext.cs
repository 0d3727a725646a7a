/*
 * Keeps one user's session: login, server and configuration loading, the local schema store and
 * the outgoing message queue, and transfers to and from the server. Login runs four steps in
 * order. Authenticate builds the user, identification and transfer handler. LoadConfig builds the
 * configuration and the queue and schema managers from that state. Background tasks start next,
 * then local data is loaded. Later calls must come after Login because they use those objects.
 * Work on local data is serialized through the static Semaphore, and SendMessages runs are
 * serialized through SemaphoreTransfer. Each long operation reports through the OperationStarted
 * and OperationCompleted events and the LastOperationSuccessful property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml;
using Unity;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Utils;
using Wellanor.Mobile.UI.Action;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Medias;
using Wellanor.Mobile.UI.Locations;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Service;
using Wellanor.Mobile.Model.Exceptions;
using Wellanor.Mobile.UI.Logging;

namespace Wellanor.Mobile.UI
{
    /// <summary>
    /// Raises PropertyChanged for NoOfMessages, LastOperationSuccessful, ServerInfo and
    /// Configuration, so bound UI elements can follow the session state.
    /// </summary>
    public class UserContext : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Mutex to ensure command thread safety
        /// </summary>
        public static SemaphoreSlim Semaphore { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// GetJSON takes this second lock after Semaphore. Any code that takes both must use the
        /// same order, Semaphore first, or two callers can block each other. All three locks are
        /// static, so they are shared by every UserContext in the process.
        /// </summary>
        public static SemaphoreSlim SemaphoreJson { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Lets only one SendMessages run at a time. The network sends happen while this lock is
        /// held but Semaphore is not, so local reads and writes can go on during a long upload.
        /// </summary>
        public static SemaphoreSlim SemaphoreTransfer { get; } = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Created in the constructor. The transfer handler is created in Authenticate, and the
        /// data and queue managers are created in LoadConfig. Calls that use them before Login has
        /// reached those steps find the fields null.
        /// </summary>
        private ActionManager action;
        private TransferHandler transfer;
        private SchemaManager data;
        private QueueManager queue;
        private int noOfMessages;

        public UnityContainer Container { get; private set; }

        public ILogger Log { get; private set; }

        /// <summary>
        /// Takes the logger and client info from the container right away. Every other service is
        /// resolved only when it is needed.
        /// </summary>
        public UserContext(UnityContainer container)
        {
            Container = container;
            Log = container.Resolve<ILogger>();
            ClientInfo = container.Resolve<IClientInfo>();
            action = new ActionManager(this);
        }

        public event EventHandler OperationStarted;
        public event EventHandler<OperationProgressEventArgs> OperationProgress;
        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;
        public event EventHandler<string> FreetextReceived;
        public event EventHandler<DataReceivedEventArgs> OnDataReceived;
        public event EventHandler<SpeechRecognitionEventArgs> SpeechRecognition;

        public User User { get; private set; }

        public Identification Identification { get; private set; }

        public IClientInfo ClientInfo { get; private set; }

        public UserConfiguration Configuration { get; private set; }

        public ServerInfo ServerInfo { get; private set; }

        public string Type { get; private set; }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// UpdateNoOfMessages sets it after each queue change.
        /// </summary>
        public int NoOfMessages
        {
            get
            {
                return noOfMessages;
            }
            set
            {
                noOfMessages = value;
                NotifyPropertyChange("NoOfMessages");

            }
        }

        public bool LastOperationSuccessful { get; private set; }

        /// <summary>
        /// Set to true only at the end of a fully successful Login, and reset by Logout.
        /// </summary>
        public bool IsInitialized { get; private set; }

        // ------------------------------------ PUBLIC METHODS ------------------------------------ //

        public async Task Login(LoginData loginData)
        {
            // Any exception from a step propagates to the caller. The finally block still raises
            // OperationCompleted(false) and clears LastOperationSuccessful. IsInitialized stays
            // false unless every step finished.
            var successful = false;

            OperationStarted?.Invoke(this, new EventArgs());
            try
            {
                OperationProgress?.Invoke(this, new OperationProgressEventArgs { ProgressMessage = "Anmeldung am Server..." });
                // Must come first: it sets User, Identification, ServerInfo and the transfer
                // handler, which LoadConfig and every later step use.
                await Authenticate(loginData);

                OperationProgress?.Invoke(this, new OperationProgressEventArgs { ProgressMessage = "Laden der Konfiguration..." });
                await LoadConfig(false);

                OperationProgress?.Invoke(this, new OperationProgressEventArgs { ProgressMessage = "Dienste starten..." });
                // Starts only tasks whose process type is UI or BackgroundOrUI. LoadConfig has
                // already assigned Context to the configuration these tasks come from.
                await StartBackgroundTasks(ProcessType.UI, ProcessType.BackgroundOrUI);

                OperationProgress?.Invoke(this, new OperationProgressEventArgs { ProgressMessage = "Laden der Inhaltsdaten..." });
                await Load();

                OperationProgress?.Invoke(this, new OperationProgressEventArgs { ProgressMessage = "Zustand speichern..." });
                // By this point Authenticate has replaced both password fields with their hashes.
                // The stored login data therefore holds hashes, and an offline login later
                // compares hash with hash.
                Container.Resolve<IMobilityStorageProvider>().WriteLoginData(loginData);
                // Clears the hashes from the caller's object once they are stored, so the object
                // passed in no longer carries them.
                loginData.Password = null;
                loginData.IdentificationPassword = null;

                Log.Info("... done.");

                successful = true;
                IsInitialized = true;
            }
            finally
            {
                OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                LastOperationSuccessful = successful;
                NotifyPropertyChange("LastOperationSuccessful");
            }
        }

        /// <summary>
        /// Tries to flush queued messages before stopping the background tasks. SendMessages logs
        /// its own failures and does not throw for send errors. User, configuration and queues are
        /// left in place.
        /// </summary>
        public async Task Logout()
        {
            Log.Info("--- Logout requested - sending messages ...");
            await SendMessages();
            if (Container.IsRegistered<IBackgroundTasksLauncher>())
            {
                Container.Resolve<IBackgroundTasksLauncher>().StopAllTasks();
            }
            IsInitialized = false;
        }

        /// <summary>
        /// Returns null in every case except a response that carries an AppxUrl. That includes a
        /// slow connection, an empty response, and any exception. An exception is also thrown when
        /// Login has not yet created the transfer handler, and it is caught here.
        /// </summary>
        public async Task<CheckUpdateResponse> CheckUpdate()
        {
            if (Container.Resolve<IClientInfo>().SlowInetConnection)
            {
                Log.Info($"... skipping update check (connection {Container.Resolve<IClientInfo>()?.GetInetConnection()} too slow  ...");
                return null;
            }

            try
            {
                Log.Info($"... checking for updates ...");
                var response = await transfer.CheckUpdateAsync();
                if (response?.AppxUrl != null) { return response; }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Hands the input to the ActionManager created in the constructor. That manager gets this
        /// context and can call back into its internal methods.
        /// </summary>
        public async Task ProcessAction(string input, MessageType messageType)
        {
            await action.Process(input, messageType);
        }

        public string GetJavascriptForInjection()
        {
            return action.GetJavascriptForInjection();
        }

        /// <summary>
        /// Takes both locks, in the order described at SemaphoreJson, so no save or receive changes
        /// the schema store while the JSON is built. The data manager exists only after LoadConfig.
        /// </summary>
        public async Task<string> GetJSON(MessageType messageType)
        {
            await Semaphore.WaitAsync();
            await SemaphoreJson.WaitAsync();
            try
            {
                return data.GetJson(messageType);
            }
            finally
            {
                SemaphoreJson.Release();
                Semaphore.Release();
            }
        }

        // ------------------------------------ INTERNAL METHODS ------------------------------------ //

        protected internal async Task Receive()
        {
            // The whole body holds Semaphore. Any method that takes Semaphore must not be awaited
            // from inside, because SemaphoreSlim is not reentrant.
            await Semaphore.WaitAsync();
            try
            {
                // Without a connection the method logs "no connection" and returns without calling
                // the server.
                if (Container.Resolve<IClientInfo>().NoInetConnection)
                {
                    Log.Debug("Receiving messages aborted (no connection).");
                    return;
                }

                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    Log.Debug($"Trying to receive data from server ...");
                    var response = await transfer.ReceiveAsync();
                    // A null response, or one with no Messages, stores nothing but still counts as
                    // a successful receive.
                    if (response != null && response.Messages != null)
                    {
                        Log.Debug($"... {response.Messages.Length} Messages received ...");
                        foreach (var message in response.Messages)
                        {
                            // Freetext messages are only raised to FreetextReceived and are never
                            // stored. All other message types are created or updated in the schema
                            // store.
                            if (message.MessageType.Name.Equals("freetext"))
                                FreetextReceived?.Invoke(this, message.Data);
                            else
                                data.CreateOrModify(message);
                            // Confirmations go out one at a time, right after each message is
                            // handled. If a confirmation fails, the catch below ends the loop, and
                            // the messages after it are not processed in this call.
                            if (message.SendConfirmation)
                                await transfer.SendConfirmationsAsync(new[] { new ConfirmationMessage(message.MessageType, User, message.Transaction) });
                        }
                    }
                    Log.Debug($"... Messages received and stored.");

                    successful = true;
                }
                catch (Exception ex)
                {
                    // Receive errors are logged and not rethrown. Callers see the failure only
                    // through OperationCompleted(false) and LastOperationSuccessful.
                    Log.Warn($"Error receiving data and messages: {ex.Message}");

                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Semaphore.Release();
            }
        }

        protected internal async Task CreateLogSchema(string logContext)
        {
            await Semaphore.WaitAsync();
            try
            {
                // Builds a temporary schema for the message type mapped to the configured log
                // page, filled with the current log as XML. The schema is stamped with the local
                // time it was created.
                var schema = new Schema(Configuration.GetMessageTypeByFilename(Configuration.LogPage), User);
                schema.Data = Log.GetAsXml();
                schema.ReceivingDate = DateTime.Now;
                data.CreateOrModifyTemporary(schema);
            }
            finally
            {
                Semaphore.Release();
            }

        }

        protected internal async Task SaveLogData(string dataInput, string logContext)
        {
            await Semaphore.WaitAsync();
            try
            {
                // Stores the input twice: as a temporary schema for the log page, and as a change
                // message at path /data/log that is queued for sending.
                var messageType = Configuration.GetMessageTypeByFilename(Configuration.LogPage);
                var schema = new Schema(messageType, User);
                schema.Data = dataInput;
                schema.ReceivingDate = DateTime.Now;
                data.CreateOrModifyTemporary(schema);

                try
                {
                    var changeMessage = new ChangeMessage(messageType, User);
                    changeMessage.Data = dataInput;
                    changeMessage.AddChange("/data/log", dataInput);
                    SaveAndApplyMessage(changeMessage);
                }
                catch (Exception)
                {

                }

            }
            finally
            {
                Semaphore.Release();
            }

        }

        protected internal async Task CreateInfoSchema()
        {
            await Semaphore.WaitAsync();
            try
            {
                // The info page schema holds the stat document from GetXmlDocument: user name,
                // identification name and timestamp.
                var schema = new Schema(Configuration.GetMessageTypeByFilename(Configuration.InfoPage), User);
                schema.Data = GetXmlDocument(true).ToString();
                schema.ReceivingDate = DateTime.Now;
                data.CreateOrModifyTemporary(schema);
            }
            finally
            {
                Semaphore.Release();
            }

        }

        protected internal async Task SaveAndApplyMessage(ChangeMessage message)
        {
            await Semaphore.WaitAsync();
            try
            {
                // Reads the current schema for the message type and applies the change to it. Then
                // the change message is queued and the updated schema saved, so the local view and
                // the pending upload match.
                var schema = data.Get(message.MessageType, false);
                schema = message.ApplyToSchema(schema);

                queue.Save(message);
                data.Save(schema);

                // Recounts queued messages after the new message is added, so the badge bound to
                // NoOfMessages goes up.
                UpdateNoOfMessages();
            }
            finally
            {
                Semaphore.Release();
            }

        }

        /// <summary>
        /// Does not take Semaphore. The message type is looked up by the name the message reports,
        /// and the body is its XML document as a string.
        /// </summary>
        protected internal void SaveMessage(ISimpleXmlMessage simpleXmlMessage)
        {
            var message = new Message(Configuration.MessageTypes[simpleXmlMessage.GetMessageTypeName()], User);
            message.Data = simpleXmlMessage.GetXmlDocument().ToString();
            queue.Save(message);
            UpdateNoOfMessages();
        }


        protected internal async Task SendLog()
        {
            await Semaphore.WaitAsync();
            try
            {
                // Without a connection the log stays on the device and is not cleared.
                if (Container.Resolve<IClientInfo>().NoInetConnection)
                {
                    Log.Debug("Sending log aborted (no connection).");
                    return;
                }

                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    // The log is cleared only after the send finished without an exception. A
                    // failed send keeps the whole log for the next try.
                    await transfer.SendLogAsync(Log.GetAsText(), "Device");
                    Log.ClearLog();
                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error sending log data: {ex.Message}");
                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                Semaphore.Release();
            }
        }

        protected internal async Task StartSpeechControl()
        {
            await Semaphore.WaitAsync();
            try
            {
                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    // Takes the lock and raises the start and completion events, with success
                    // always true.
                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex.Message);
                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                Semaphore.Release();
            }

        }

        protected internal async Task<string> GetDeviceId()
        {
            // Reads the device id before taking the lock and returns that value after the
            // completion events are raised.
            var deviceId = ClientInfo.DeviceId;

            await Semaphore.WaitAsync();
            try
            {
                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex.Message);
                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                Semaphore.Release();
            }

            return deviceId;
        }

        protected internal async Task<string> GetMemoryUsage()
        {
            // Reads ClientInfo.DeviceId before taking the lock and returns it after the completion
            // events, in the same way as GetDeviceId.
            var deviceId = ClientInfo.DeviceId;

            await Semaphore.WaitAsync();
            try
            {
                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex.Message);
                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                Semaphore.Release();
            }

            return deviceId;
        }

        protected internal async Task SendMessages()
        {
            // Always takes SemaphoreTransfer before Semaphore. Semaphore is held only while the
            // queue is read and while it is cleaned up. The network sends between those two points
            // run without it.
            await SemaphoreTransfer.WaitAsync();
            try
            {
                // Without a connection LastOperationSuccessful is set to false, but
                // OperationStarted and OperationCompleted are not raised.
                if (Container.Resolve<IClientInfo>().NoInetConnection)
                {
                    LastOperationSuccessful = false;
                    NotifyPropertyChange("LastOperationSuccessful");
                    Log.Debug("Sending messages aborted (no connection).");
                    return;
                }

                // Only queues whose ConnectionTypes list the current connection are sent. For
                // example, a queue limited to Wi-Fi is left untouched while on a mobile
                // connection.
                var currentConnectionType = Container.Resolve<IClientInfo>().GetInetConnection();

                var validQueues = Configuration.Queues.Where(p => p.ConnectionTypes.Contains(currentConnectionType)).ToList();

                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    IList<ChangeMessage> changeMessages;
                    IList<Message> messages;
                    List<Message> queueMessages;

                    await Semaphore.WaitAsync();
                    try
                    {
                        Log.Debug("Loading all messages from Queue for sending by connection " + currentConnectionType.ToString() + "("+ validQueues.Count + " Queues)...");
                        queueMessages = new List<Message>();
                        foreach (var validQueue in validQueues)
                        {
                           // Gathers messages from every matching queue into one list. This list
                           // later decides which entries are removed.
                           queueMessages.AddRange(queue.Load(new[] { validQueue }));
                        }

                        // Change messages are sent separately from plain messages, and each group
                        // goes out oldest first by CreationTimestamp. Every plain message is sent
                        // before any change message.
                        changeMessages = queueMessages.OfType<ChangeMessage>().OrderBy(p=>p.CreationTimestamp).ToList();
                        messages = queueMessages.Where(h => !changeMessages.Contains(h)).OrderBy(p => p.CreationTimestamp).ToList();

                        Log.Debug($"... trying to send {messages.Count} Messages and {changeMessages.Count} Changes...");
                   }
                    finally
                    {
                        Semaphore.Release();
                    }

                    if (messages.Count > 0)
                    {
                        foreach (var message in messages.ToList())
                        {
                            // On success the message is removed from the queue at once. On failure
                            // it is only dropped from the local list, so the cleanup below leaves
                            // it queued for the next run.
                            if ((await SendIndividualMessageAsync(message)))
                                queue.Remove(message);
                            else
                                queueMessages.Remove(message);
                        }
                    }

                    // The same rule applies to change messages: sent ones are removed, failed ones
                    // stay queued. With three changes where the second fails, the first and third
                    // are removed and the second remains.
                    foreach (var changeMessage in changeMessages.ToList())
                    {
                        if ((await SendIndividualChangeMessageAsync(changeMessage)))
                            queue.Remove(changeMessage);
                        else
                            queueMessages.Remove(changeMessage);
                    }

                    // Every message sent is removed here; those whose individual send returned
                    // false stay queued. Messages queued while sending ran were not loaded, so they
                    // remain.
                    await Semaphore.WaitAsync();
                    try
                    {
                        foreach (var message in queueMessages)
                        {
                            queue.Remove(message);
                        }

                        // The count covers all configured queues, not only those valid for this
                        // connection, so it can stay above zero after a full run.
                        UpdateNoOfMessages();

                        Log.Debug($"... done ({NoOfMessages}) remaining in Queues.");

                        successful = true;
                    }
                    finally
                    {
                        Semaphore.Release();
                    }

                }
                catch (Exception ex)
                {
                    // Logs the exception and its inner exception with stack traces. The error does
                    // not propagate, and only OperationCompleted(false) reports it.
                    Log.Warn($"Error sending messages: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
                    if (ex.InnerException != null)
                        Log.Warn($"\tInner Exception: {ex.InnerException.Message}{Environment.NewLine}{ex.InnerException.StackTrace}");

                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                SemaphoreTransfer.Release();
            }
        }

        /// <summary>
        /// Sends a single change message and returns false instead of throwing. Because of this,
        /// SendMessages can go on with the remaining messages after one fails.
        /// </summary>
        protected internal async Task<bool> SendIndividualChangeMessageAsync(ChangeMessage changeMessage)
        {
            try
            {
                await transfer.SendChangesAsync(new[] { changeMessage });

                Log.Debug($"Change message {changeMessage.Id} sent successfully.");

                return true;
            }
            catch (Exception ex)
            {
                Log.Warn($"Error sending change message {changeMessage.Id}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");

                return false;
            }
        }

        /// <summary>
        /// Sends a single plain message, with the same rule as for change messages: any exception
        /// is logged and turned into false.
        /// </summary>
        protected internal async Task<bool> SendIndividualMessageAsync(Message message)
        {
            try
            {
                await transfer.SendAsync(new[] { message });

                Log.Debug($"Message {message.Id} sent successfully.");

                return true;
            }
            catch (Exception ex)
            {
                Log.Warn($"Error sending message {message.Id}: {ex.Message}{Environment.NewLine}{ex.StackTrace}");

                return false;
            }
        }

        protected internal void ClearQueues()
        {
            // Does nothing before LoadConfig has created the queue manager.
            queue?.Clear();
        }

        // ------------------------------------ PRIVATE METHODS ------------------------------------ //

        /// <summary>
        /// Connects and authenticate user.
        /// </summary>
        private async Task Authenticate(LoginData loginData)
        {
            // Tries to connect to server providing username and password.
            if (string.IsNullOrEmpty(loginData.Username) || string.IsNullOrEmpty(loginData.Password))
                throw new UserNotValidException(Resource.ErrorNoUserOrPasswordProvided);
            // All three checks run before any state is changed. A missing user or password,
            // identification or identification password, or server address throws before User,
            // Identification or the transfer handler is set.
            if (string.IsNullOrEmpty(loginData.Identification) || string.IsNullOrEmpty(loginData.IdentificationPassword))
                throw new UserNotValidException(Resource.ErrorNoIdentificationOrPasswordProvided);
            if(string.IsNullOrEmpty(loginData.Server))
                throw new ServerNotValidException(Resource.ErrorNoServerUriProvided);

            // The hashed passwords are written back into loginData. Login then stores those
            // hashes, and the offline check below compares the new hashes with them.
            User = new User() { Name = loginData.Username, Password = PasswordHasher.Create(loginData.Password) };
            loginData.Password = User.Password;
            Identification = new Identification() { Name = loginData.Identification, Password = PasswordHasher.Create(loginData.IdentificationPassword) };
            loginData.IdentificationPassword = Identification.Password;

            transfer = new TransferHandler(User, Identification, ClientInfo.GetDevice(), loginData.Server);

            var storage = Container.Resolve<IMobilityStorageProvider>();

            try
            {
                // An online answer is cached per service URL, so a later login without network can
                // fall back to it.
                var response = await transfer.GetServerAsync();
                ServerInfo = response?.Server;
                ServerInfo.ServiceUrl = transfer.ServiceUrl;
                storage.WriteServerInfo(ServerInfo);
            }
            catch (System.Net.Http.HttpRequestException)
            {
                // When the server cannot be reached, the server info cached for this service URL
                // is used. If nothing is cached, the login fails with a server error. Otherwise
                // the info is marked as coming from the cache.
                ServerInfo = storage.ReadServerInfo(transfer.ServiceUrl);
                if (ServerInfo == null)
                    throw new ServerNotValidException(Resource.ErrorServerUnknownAndNotReachable);
                ServerInfo.FromCache = true;
            }
            catch (UserNotValidException)
            {
                // A user rejection from the server is raised to the caller as a server validation
                // error.
                throw new ServerNotValidException(Resource.ErrorAuthNoValid);
            }

            if (ServerInfo.FromCache)
            {
                // Verify offline credentials
                var storedLoginData = Container.Resolve<IMobilityStorageProvider>().ReadLoginData(ServerInfo.ServiceUrl);
                // Offline logins are checked against the login data stored at the last successful
                // login. Username, identification and both password hashes must all match exactly,
                // or the login fails.
                if (storedLoginData == null || !loginData.Username.Equals(storedLoginData.Username) ||
                    !loginData.Password.Equals(storedLoginData.Password) ||
                    !loginData.Identification.Equals(storedLoginData.Identification) ||
                    !loginData.IdentificationPassword.Equals(storedLoginData.IdentificationPassword))
                {
                    Log.Error($"... error on local auth.");
                    throw new UserNotValidException(Resource.ErrorOfflineAuthNoValid);
                }
            }

            Log.ServerInfo = ServerInfo;
            Log.LoginData = loginData;
            Log.Info($"******");
            Log.Info($"User login for {loginData.Username} on {loginData.Server} ...");
            Log.Info($"Login to server { ServerInfo.Description} Version { ServerInfo.Version} AppVersion {(ServerInfo.AppVersion?? "")} (from local cache={ServerInfo.FromCache})...");
            Log.Info($"HardwareID: {ClientInfo.DeviceId} on OS: {ClientInfo.GetDevice()?.OperatingSystem} with Client: {ClientInfo.Version?.Version}...");

            NotifyPropertyChange("ServerInfo");
        }

        /// <summary>
        /// Loads configuration and determines application type.  
        /// </summary>
        private async Task LoadConfig(bool fromLocalStorage)
        {
            // Needs ServerInfo and the transfer handler from Authenticate. It may read the
            // configuration from the server or from local storage, depending on the flag.
            Configuration = await new UserConfigurationParser(Container, ServerInfo, transfer).Load(this, fromLocalStorage);

            Log.SeverityLevel = Configuration.LogLevel;
            Container.Resolve<ILocationProvider>().MovementThreshold = Configuration.GpsMovementThreshold;

            NotifyPropertyChange("Configuration");

            // Must be built after Configuration: the queue manager takes it, and the schema
            // manager takes the queue manager.
            queue = new QueueManager(Container, ServerInfo, User, Configuration);

            data = new SchemaManager(Container, queue, ServerInfo, User, Configuration);

            Type = Configuration.Type;

            // Passes schema manager data events on to this context's OnDataReceived subscribers,
            // keeping the original sender.
            data.OnDataReceived += (s, e) => { OnDataReceived?.Invoke(s, e); };

            // With SyncBeforeWorking the login waits for a full sync. Cached schemas are fetched
            // first and allowed to overwrite local ones, then the message receive runs. Both calls
            // take Semaphore one after the other, so neither runs while the other holds it.
            if (Configuration.LoadingType == ConfigLoadingType.SyncBeforeWorking)
            {
                await ReceiveCachedSchemas(true);
                await Receive();
            }
        }

        /// <summary>
        /// Start all task registered on the configuration object by the reading the config.xml. 
        /// </summary>
        /// <param name="processTypes">The task will be started according to its process type</param>
        private async Task StartBackgroundTasks(params ProcessType[] processTypes)
        {
            // Only tasks whose ProcessType is in the list are given this context and started.
            var tasksToStart = new List<IBackgroundWorkerTask>();
            foreach (var task in Configuration.BackgroundWorkerTasks)
            {
                if (processTypes.Contains(task.ProcessType))
                {
                    task.Context = this;
                    tasksToStart.Add(task);
                }
            }

            await Task.Run(() =>
            {
                // The launch runs on the thread pool. It is skipped when no launcher is registered
                // or no task matched.
                if (Container.IsRegistered<IBackgroundTasksLauncher>() && tasksToStart.Count>0)
                    Container.Resolve<IBackgroundTasksLauncher>().StartTasks(tasksToStart);
            });
        }
        public async Task StartSowana()
        {
            // Raises SpeechRecognition and then calls the media manager's speech control, both on
            // a thread-pool thread, so handlers must not assume the UI thread.
            await Task.Run(() =>
            {
                SpeechRecognition?.Invoke(this, new SpeechRecognitionEventArgs());
                Container.Resolve<IMediaManager>().SpeechControl();
            });
        }

        private async Task Load()
        {
            await Semaphore.WaitAsync();
            try
            {
                var successful = false;

                OperationStarted?.Invoke(this, new EventArgs());
                try
                {
                    // Loads the locally stored schemas and messages. A failure is logged and
                    // reported as unsuccessful, and the message count is refreshed in either case.
                    data.Load();

                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error loading data and messages: {ex.Message}");

                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                    UpdateNoOfMessages();
                }
            }
            finally
            {
                Semaphore.Release();
            }

        }

        private async Task ReceiveCachedSchemas(bool overwrite)
        {
            await Semaphore.WaitAsync();
            try
            {
                // Without a connection no cached schemas are fetched and no operation events are
                // raised.
                if (Container.Resolve<IClientInfo>().NoInetConnection)
                {
                    Log.Debug("ReceiveCachedSchemas messages aborted (no connection).");
                    return;
                }

                var successful = false;

                OperationStarted?.Invoke(this,new EventArgs());
                try
                {
                    Log.Debug($"Trying to receive cached schemas from server ...");
                    var response = await transfer.ReceiveCachedSchemasAsync();
                    if (response != null && response.Schemas != null)
                    {
                        Log.Debug($"... {response.Schemas.Length} Schemas received ...");
                        foreach (var schema in response.Schemas)
                        {
                            // The overwrite flag goes to the schema manager. LoadConfig passes
                            // true, so the cached schemas received here can replace local copies.
                            data.CreateOrModifyCachedSchema(schema,overwrite);
                        }
                    }
                    Log.Debug($"... cached schemas received and stored.");

                    successful = true;
                }
                catch (Exception ex)
                {
                    Log.Warn($"Error receiving cached schemas: {ex.Message}");

                }
                finally
                {
                    OperationCompleted?.Invoke(this, new OperationCompletedEventArgs(successful));

                    LastOperationSuccessful = successful;
                    NotifyPropertyChange("LastOperationSuccessful");
                }
            }
            finally
            {
                Semaphore.Release();
            }


        }

        private void UpdateNoOfMessages()
        {
            // Needs ServerInfo, User and Configuration, so it works only after LoadConfig. The
            // count covers every configured queue.
            NoOfMessages = Container.Resolve<IMobilityStorageProvider>().GetNoOfMessages(ServerInfo, User, Configuration.Queues.ToArray());
        }


        /// <summary>
        /// Builds a stat element holding user name, identification name and the current local time
        /// in XML date-time format. Before login, user and id are empty elements.
        /// </summary>
        public XDocument GetXmlDocument(bool includeQueueInfo)
        {
            return new XDocument(
                    new XElement("stat",
                    new XElement("user", User?.Name),
                    new XElement("id", Identification?.Name),
                    new XElement("timestamp", XmlConvert.ToString(DateTime.Now))));
        }

        public void ExtendMessage(Message message)
        {
            // The data must be well-formed XML, or Parse throws. The stat element becomes the last
            // child of the root: data holding an element a turns into data holding a and then
            // stat.
            XDocument document = XDocument.Parse(message.Data);
            document.Root.Add(GetXmlDocument(false).Root);
            message.Data = document.ToString();
        }

        public void ExtendSchema(Schema schema)
        {
            // Works the same way as ExtendMessage, but on the schema's data.
            XDocument document = XDocument.Parse(schema.Data);
            document.Root.Add(GetXmlDocument(false).Root);
            schema.Data = document.ToString();
        }

        // INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
