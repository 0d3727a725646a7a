/*
 * Wraps a JSON-over-HTTP service in pairs of calls, one awaitable and one blocking, for each
 * endpoint path. Each public method builds a typed request, sometimes filling sender and receiver
 * fields from message owners, and hands it with a path to RequestAsync; the blocking variants go
 * through Request, which waits on RequestAsync. RequestAsync stamps the user's token and posts the
 * JSON. For a 200 reply it opens the body with Sodium secret-box, verifies the response signature,
 * and only then checks the error code. User and ServiceUrl are read on every call, so both must be
 * set before any request, and they may be changed between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Wellanor.Mobile.Model.Service;
using Wellanor.Mobile.Model;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Wellanor.Mobile.Api
{
    public class TransferHandler
    {
        /// <summary>
        /// Used both as the Accept header and as the media type of the posted body.
        /// </summary>
        private static readonly string JSON_CONTENT_TYPE = "application/json";

        /// <summary>
        /// Only stores the values; no connection or client is created here, since every request
        /// builds its own.
        /// </summary>
        public TransferHandler(User user, Identification identification, string serviceUrl) {
            this.User = user;
            this.Identification = identification;
            this.ServiceUrl = serviceUrl;
        }

        public TransferHandler(User user, Identification identification, Device device, string serviceUrl) {
            this.User = user;
            this.Identification = identification;
            this.ServiceUrl = serviceUrl;
            this.Device = device;
        }

        /// <summary>
        /// Supplies the token stamped on every request, the secret-box key used to open replies and
        /// the key used to verify reply signatures; a null User makes every request throw before
        /// anything is sent.
        /// </summary>
        public User User { get; set; }
        public Identification Identification { get; set; }
        public Device Device { get; set; }
        /// <summary>
        /// Concatenated directly with the endpoint path. For example, a base ending in "/api" plus
        /// "/Receive" posts to ".../api/Receive", and a trailing slash on the base would produce a
        /// double slash.
        /// </summary>
        public string ServiceUrl { get; set; }

        #region CreateUser

        /// <summary>
        /// The new user travels in the request body, while the token stamped on it comes from the
        /// handler's current User.
        /// </summary>
        public async Task<CreateUserResponse> CreateUserAsync(User newUser) {
            return await RequestAsync<CreateUserRequest, CreateUserResponse>("/CreateUser", new CreateUserRequest() {
                NewUser = newUser,
            });
        }

        public CreateUserResponse CreateUser(User newUser) {
            return Request<CreateUserRequest, CreateUserResponse>("/CreateUser", new CreateUserRequest() {
                NewUser = newUser,
            });
        }

        #endregion

        #region SendIdentification

        public async Task<CreateIdentificationResponse> CreateIdentificationAsync(Identification newIdentification) {
            return await RequestAsync<CreateIdentificationRequest, CreateIdentificationResponse>("/CreateIdentification", new CreateIdentificationRequest() {
                NewIdentification = newIdentification,
            });
        }

        public CreateIdentificationResponse CreateIdentification(Identification newIdentification) {
            return Request<CreateIdentificationRequest, CreateIdentificationResponse>("/CreateIdentification", new CreateIdentificationRequest() {
                NewIdentification = newIdentification,
            });
        }

        #endregion

        #region GetConfiguration

        /// <summary>
        /// The request is empty; the token that RequestAsync adds is the only thing identifying the
        /// caller.
        /// </summary>
        public async Task<GetConfigurationResponse> GetConfigurationAsync() {
            return await RequestAsync<GetConfigurationRequest, GetConfigurationResponse>("/GetConfiguration", new GetConfigurationRequest() { });
        }

        public GetConfigurationResponse GetConfiguration() {
            return Request<GetConfigurationRequest, GetConfigurationResponse>("/GetConfiguration", new GetConfigurationRequest() { });
        }

        #endregion

        #region SetConfiguration

        /// <summary>
        /// Sender is taken from the handler's User when the request is built. Receiver is the
        /// recipients array as given, and the raw bytes are sent unchanged as the configuration
        /// data.
        /// </summary>
        public async Task<SetConfigurationResponse> SetConfigurationAsync(User[] recipients, byte[] configData) {
            var request = new SetConfigurationRequest() {
                ConfigurationMessage = new ConfigurationMessage() {
                    Sender = User,
                    Receiver = recipients,
                    Configuration = new Configuration() {
                        Data = configData,
                    },
                },
            };

            try {
                // Any failure to read the version, such as data that is not a zip or malformed
                // XML, is swallowed so that the upload still proceeds with Version unset. A zip
                // with no config.xml likewise leaves Version null.
                request.ConfigurationMessage.Configuration.Version = GetVersionFromZipData(configData);
            }
            catch { }
            

            return await RequestAsync<SetConfigurationRequest, SetConfigurationResponse>("/SetConfiguration", request);
        }

        /// <summary>
        /// Blocking twin of SetConfigurationAsync, with the same version lookup and the same
        /// swallowing of lookup failures.
        /// </summary>
        public SetConfigurationResponse SetConfiguration(User[] recipients, byte[] configData) {
            var request = new SetConfigurationRequest() {
                ConfigurationMessage = new ConfigurationMessage() {
                    Sender = User,
                    Receiver = recipients,
                    Configuration = new Configuration() {
                        Data = configData,
                    },
                },
            };

            try {
                request.ConfigurationMessage.Configuration.Version = GetVersionFromZipData(configData);
            }
            catch { }

            

            return Request<SetConfigurationRequest, SetConfigurationResponse>("/SetConfiguration", request);
        }

        #endregion

        #region GetServer

        public async Task<GetServerResponse> GetServerAsync() {
            return await RequestAsync<GetServerRequest, GetServerResponse>("/GetServer", new GetServerRequest() { });
        }

        public GetServerResponse GetServer() {
            return Request<GetServerRequest, GetServerResponse>("/GetServer", new GetServerRequest() { });
        }

        #endregion

        #region Check updates

        public async Task<CheckUpdateResponse> CheckUpdateAsync() {
            return await RequestAsync<CheckUpdateRequest, CheckUpdateResponse>("/CheckUpdate", new CheckUpdateRequest() { });
        }

        public CheckUpdateResponse CheckUpdate() {
            return Request<CheckUpdateRequest, CheckUpdateResponse>("/CheckUpdate", new CheckUpdateRequest() { });
        }

        #endregion

        #region Send

        /// <summary>
        /// A null or empty array returns null without contacting the service, so callers must
        /// handle a null response.
        /// </summary>
        public async Task<SendResponse> SendAsync(Model.Message[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            var queueMessages = new List<QueueMessage>();
            foreach (var message in messages) {   
                // Each message is copied into a new QueueMessage, so the caller's objects are not
                // modified. Sender is the message owner and Receiver is a one-element array
                // holding the message type's owner. A message with a null MessageType throws here.
                queueMessages.Add(new QueueMessage() {
                    CreationTimestamp = message.CreationTimestamp,
                    Data = message.Data,
                    Id = message.Id,
                    MessageType = message.MessageType,
                    Owner = message.Owner,
                    Sender = message.Owner,
                    Receiver = new User[] { message.MessageType.Owner },
                    SendConfirmation = message.SendConfirmation,
                });
            }

            var request = new SendRequest() {
                Messages = queueMessages.ToArray()
            };
            return await RequestAsync<SendRequest, SendResponse>("/Send", request);
        }

        /// <summary>
        /// Blocking twin of SendAsync; returns null for null or empty input and builds the same
        /// QueueMessage copies.
        /// </summary>
        public SendResponse Send(Model.Message[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            var queueMessages = new List<QueueMessage>();
            foreach (var message in messages) {
                queueMessages.Add(new QueueMessage() {
                    CreationTimestamp = message.CreationTimestamp,
                    Data = message.Data,
                    Id = message.Id,
                    MessageType = message.MessageType,
                    Owner = message.Owner,
                    Sender = message.Owner,
                    Receiver = new User[] { message.MessageType.Owner },
                    SendConfirmation = message.SendConfirmation,
                });
            }

            var request = new SendRequest() {
                Messages = queueMessages.ToArray()
            };
            return Request<SendRequest, SendResponse>("/Send", request);
        }

        #endregion

        #region SendChanges

        /// <summary>
        /// Unlike Send, this writes Sender and Receiver directly onto the caller's ChangeMessage
        /// objects, so those changes stay visible in the passed array after the call.
        /// </summary>
        public async Task<SendChangeResponse> SendChangesAsync(ChangeMessage[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            foreach (var message in messages) {
                message.Sender = message.Owner;
                message.Receiver = new User[] { message.MessageType.Owner };
            }

            var request = new SendChangeRequest() {
                ChangeMessages = messages
            };

            return await RequestAsync<SendChangeRequest, SendChangeResponse>("/SendChanges", request);
        }

        public SendChangeResponse SendChanges(ChangeMessage[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            foreach (var message in messages) {
                message.Sender = message.Owner;
                message.Receiver = new User[] { message.MessageType.Owner };
            }

            var request = new SendChangeRequest() {
                ChangeMessages = messages
            };

            return Request<SendChangeRequest, SendChangeResponse>("/SendChanges", request);
        }

        #endregion

        #region SendSchema


        /// <summary>
        /// No null or empty check and no Sender/Receiver filling: the array is posted exactly as
        /// given, and null is sent as a null Schemas field.
        /// </summary>
        public async Task<SendSchemaResponse> SendSchemaAsync(QueueMessage[] messages) {
            var request = new SendSchemaRequest() {
                Schemas = messages
            };

            return await RequestAsync<SendSchemaRequest, SendSchemaResponse>("/SendSchema", request);
        }

        public SendSchemaResponse SendSchema(QueueMessage[] messages) {
            var request = new SendSchemaRequest() {
                Schemas = messages
            };

            return Request<SendSchemaRequest, SendSchemaResponse>("/SendSchema", request);
        }


        #endregion

        #region SendComfirmations

        /// <summary>
        /// Same in-place filling as SendChanges: each confirmation's Sender becomes its Owner and
        /// Receiver becomes its message type's owner.
        /// </summary>
        public async Task<SendConfirmationResponse> SendConfirmationsAsync(ConfirmationMessage[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            foreach (var message in messages) {
                message.Sender = message.Owner;
                message.Receiver = new User[] { message.MessageType.Owner };
            }

            var request = new SendConfirmationRequest() {
                ConfirmationMessages = messages
            };

            return await RequestAsync<SendConfirmationRequest, SendConfirmationResponse>("/SendConfirmations", request);
        }

        public SendConfirmationResponse SendConfirmations(ConfirmationMessage[] messages) {
            if (messages == null || messages.Length == 0)
                return null;

            foreach (var message in messages) {
                message.Sender = message.Owner;
                message.Receiver = new User[] { message.MessageType.Owner };
            }

            var request = new SendConfirmationRequest() {
                ConfirmationMessages = messages
            };

            return Request<SendConfirmationRequest, SendConfirmationResponse>("/SendConfirmations", request);
        }

        #endregion

        #region SendLog

        /// <summary>
        /// Log text and context go as plain request fields, and the reply is decrypted and verified
        /// like any other.
        /// </summary>
        public async Task<SendLogResponse> SendLogAsync(string logData, string context) {
            return await RequestAsync<SendLogRequest, SendLogResponse>("/SendLog", new SendLogRequest() {
                LogData = logData,
                Context = context,
            });
        }

        public SendLogResponse SendLog(string logData, string context) {
            return Request<SendLogRequest, SendLogResponse>("/SendLog", new SendLogRequest() {
                LogData = logData,
                Context = context,
            });
        }

        #endregion

        #region Receive

        /// <summary>
        /// Every Receive call sends an empty request, so what comes back is chosen by the server
        /// from the stamped token alone.
        /// </summary>
        public async Task<ReceiveResponse> ReceiveAsync() {
            return await RequestAsync<ReceiveRequest, ReceiveResponse>("/Receive", new ReceiveRequest());
        }

        public ReceiveResponse Receive() {
            return Request<ReceiveRequest, ReceiveResponse>("/Receive", new ReceiveRequest());
        }

        #endregion

        #region ReceiveConfirmations

        public async Task<ReceiveConfirmationResponse> ReceiveConfirmationsAsync() {
            return await RequestAsync<ReceiveConfirmationRequest, ReceiveConfirmationResponse>("/ReceiveConfirmations", new ReceiveConfirmationRequest());
        }

        public ReceiveConfirmationResponse ReceiveConfirmations() {
            return Request<ReceiveConfirmationRequest, ReceiveConfirmationResponse>("/ReceiveConfirmations", new ReceiveConfirmationRequest());
        }

        #endregion

        #region ReceiveChanges

        public async Task<ReceiveChangesResponse> ReceiveChangesAsync() {
            return await RequestAsync<ReceiveChangesRequest, ReceiveChangesResponse>("/ReceiveChanges", new ReceiveChangesRequest());
        }

        public ReceiveChangesResponse ReceiveChanges() {
            return Request<ReceiveChangesRequest, ReceiveChangesResponse>("/ReceiveChanges", new ReceiveChangesRequest());
        }

        #endregion

        #region ReceiveCachedSchemas

        public async Task<ReceiveCachedSchemasResponse> ReceiveCachedSchemasAsync() {
            return await RequestAsync<ReceiveCachedSchemasRequest, ReceiveCachedSchemasResponse>("/ReceiveCachedSchemas", new ReceiveCachedSchemasRequest());
        }

        public ReceiveCachedSchemasResponse ReceiveCachedSchemas() {
            return Request<ReceiveCachedSchemasRequest, ReceiveCachedSchemasResponse>("/ReceiveCachedSchemas", new ReceiveCachedSchemasRequest());
        }

        #endregion

        #region external functions

        /// <summary>
        /// Runs RequestAsync on a thread-pool thread and blocks until it finishes. Because of this,
        /// the async continuations do not need the caller's synchronization context while that
        /// context is held by the wait. Any exception reaches the caller wrapped in an
        /// AggregateException through Result.
        /// </summary>
        private TResponse Request<TRequest, TResponse>(string uriPath, TRequest request)
            where TRequest : BaseRequest
            where TResponse : BaseResponse {
            var t = Task.Run(async () => {
                return await RequestAsync<TRequest, TResponse>(uriPath, request);
            });

            return t.Result;
        }

        private async Task<TResponse> RequestAsync<TRequest, TResponse>(string uriPath, TRequest request)
            where TRequest : BaseRequest
            where TResponse : BaseResponse {
            // A fresh client is created and disposed for every request, so no headers or state
            // carry over between calls.
            using (var httpClient = new HttpClient()) {
                // PostAsync below receives an absolute Uri, so this BaseAddress does not change
                // the target.
                httpClient.BaseAddress = new Uri(ServiceUrl);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(JSON_CONTENT_TYPE));
                
                // Overwrites any token already on the caller's request object with the current
                // User's token.
                request.UserToken = User.Token;

                var uri = new Uri(ServiceUrl + uriPath);
                // Serialization comes after the token is set, so the token is part of the posted
                // JSON.
                var jsonRequest = JsonConvert.SerializeObject(request);
                var content = new StringContent(jsonRequest, Encoding.UTF8, JSON_CONTENT_TYPE);

                var response = await httpClient.PostAsync(uri, content);

                // The body is read before the status check so that both the error path and the
                // success path can use it.
                var responseData = await response.Content.ReadAsByteArrayAsync();

                // Only exactly 200 counts as success; other 2xx codes such as 204 take the error
                // path.
                if (response.StatusCode != System.Net.HttpStatusCode.OK) {
                    // A non-empty error body is parsed as the expected response type and its Info
                    // fields are copied into the exception. An empty body falls back to the reason
                    // phrase and numeric status, so a 404 with no body gives ErrorCode 404.
                    if (responseData != null && responseData.Length > 0) {
                        var responseEntity1 = JsonConvert.DeserializeObject<TResponse>(Encoding.UTF8.GetString(responseData));

                        throw new HttpResponseException() {
                            Error = responseEntity1.Info.ErrorMessage,
                            Details = responseEntity1.Info.ErrorDetails,
                            ErrorCode = responseEntity1.Info.ErrorCode,
                        };
                    }

                    throw new HttpResponseException() {
                        Error = response.ReasonPhrase,
                        Details = response.ReasonPhrase,
                        ErrorCode = (int)response.StatusCode
                    };
                }

                // Anything thrown inside this block except HttpResponseException is turned into an
                // HttpResponseException with ErrorCode -1 and the raw body, decoded as UTF-8 text,
                // as Error.
                try {
                    string strBase64 = null;

                    try {
                        // First attempt uses the combined secret-box form, with the nonce taken
                        // from the request and User.PublicKey as the key. Any failure is swallowed
                        // and leaves the text null, so the detached form is tried next.
                        strBase64 = Encoding.UTF8.GetString(Sodium.SecretBox.Open(responseData, request.RequestNonce, User.PublicKey));
                    }
                    catch { }

                    if (strBase64 == null) {
                        try {
                            // Fallback for replies whose authentication tag comes separately, in
                            // the first "tag" header, converted by FromHex. A missing header
                            // throws inside GetValues, and that is swallowed too.
                            strBase64 = Encoding.UTF8.GetString(Sodium.SecretBox.OpenDetached(responseData, response.Headers.GetValues("tag").FirstOrDefault().FromHex(), request.RequestNonce, User.PublicKey));
                        }
                        catch { }
                    }

                    // If neither form opened, this plain exception is caught below and reported as
                    // ErrorCode -1.
                    if (strBase64 == null)
                        throw new Exception();

                    // Despite the variable name, the decrypted text is parsed directly as JSON.
                    var responseEntity = JsonConvert.DeserializeObject<TResponse>(strBase64);

                    // The signature is checked against the string that SignatureUtil builds from
                    // the already deserialized response, using User.SignPublicKey.
                    var responseSignatureMatch = Sodium.PublicKeyAuth.VerifyDetached(
                        responseEntity.ResponseSignature,
                        Encoding.UTF8.GetBytes(SignatureUtil.GetStringForSigning(responseEntity)),
                        User.SignPublicKey)
                        ;

                    if (!responseSignatureMatch)
                        throw new Exception();

                    // Error codes are acted on only after the signature passes. A null Info or an
                    // ErrorCode of 0 is treated as success.
                    if (responseEntity.Info != null && responseEntity.Info.ErrorCode != 0) {
                        throw new HttpResponseException() {
                            Error = responseEntity.Info.ErrorMessage,
                            Details = responseEntity.Info.ErrorDetails,
                            ErrorCode = responseEntity.Info.ErrorCode,
                        };
                    }

                    return responseEntity;
                } catch (HttpResponseException) {
                    // Rethrown unchanged so that the server's own error code and message are not
                    // replaced by the generic -1 wrapper.
                    throw;
                } catch (Exception) {
                    throw new HttpResponseException() {
                        Error = Encoding.UTF8.GetString(responseData),
                        Details = null,
                        ErrorCode = -1
                    };
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Walks the zip entries in order until it finds one whose file name, in any folder and
        /// compared ignoring case, is config.xml. It reads that entry in full, parses it as XML and
        /// returns the text of the root's app/version element. For example, an entry named
        /// "pkg/Config.XML" matches. The result is null if no entry matches or either element is
        /// missing.
        /// </summary>
        private string GetVersionFromZipData(byte[] zipData) {
            string version = null;
            string configXmlPath = null;

            using (var zipData1 = new MemoryStream(zipData))
            using (var zipInput = new ZipInputStream(zipData1)) {
                ZipEntry entry;

                while ((entry = zipInput.GetNextEntry()) != null) {
                    configXmlPath = Path.GetDirectoryName(entry.Name);

                    if (Path.GetFileName(entry.Name).Equals("config.xml", StringComparison.CurrentCultureIgnoreCase)) {
                        using (var mem = new MemoryStream()) {
                            int size = 4096;
                            byte[] buffer = new byte[4096];

                            while (true) {
                                // Read on the zip stream returns 0 at the end of the current
                                // entry, which ends the copy loop.
                                size = zipInput.Read(buffer, 0, buffer.Length);
                                if (size > 0) {
                                    mem.Write(buffer, 0, size);
                                } else {
                                    break;
                                }
                            }

                            // XDocument.Parse throws on malformed XML, and SetConfiguration
                            // swallows that throw. A successful parse always has a Root, and the
                            // null-conditional steps turn a missing app or version element into
                            // null.
                            version = System.Xml.Linq.XDocument.Parse(Encoding.UTF8.GetString(mem.ToArray(), 0, mem.ToArray().Length)).Root.Element("app")?.Element("version")?.Value;

                            // Stops after the first matching entry, so any later config.xml
                            // entries in the archive are never read.
                            break;
                        }
                    }
                }
            }

            return version;
        }

        #endregion

    }
}
