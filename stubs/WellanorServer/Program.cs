// Stand-in for the mobility server: the device API of TransferHandler and the admin API of AdminTransferHandler, in memory on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Service;
using ZXing;
using ZXing.QrCode;

namespace Wellanor.Mobile.Server
{
    /// <summary>
    /// Settings come as arguments: --urls, --admin-name, --admin-password, --description, --purpose,
    /// --version, --app-version, --update-url, --update-version.
    /// </summary>
    public class MobilityServer
    {
        private class Inbox
        {
            public List<QueueMessage> Messages = new List<QueueMessage>();
            public List<ChangeMessage> Changes = new List<ChangeMessage>();
            public List<ConfirmationMessage> Confirmations = new List<ConfirmationMessage>();
            public List<Schema> Schemas = new List<Schema>();
        }

        private class ServerException : Exception
        {
            public ServerException(int status, string message, string details = null) : base(message)
            {
                Status = status;
                Details = details;
            }
            public int Status { get; }
            public string Details { get; }
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, User> identifications = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Configuration> configurations = new Dictionary<string, Configuration>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Inbox> inboxes = new Dictionary<string, Inbox>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, string> transactionSenders = new Dictionary<Guid, string>();
        private readonly HashSet<string> adminTokens = new HashSet<string>();
        private readonly IConfiguration settings;

        private MobilityServer(IConfiguration settings)
        {
            this.settings = settings;
        }

        public List<string> Logs { get; } = new List<string>();

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.Configuration["urls"] = "http://127.0.0.1:5080";
            builder.WebHost.UseUrls(builder.Configuration["urls"]);
            foreach (var url in builder.Configuration["urls"].Split(';'))
            {
                var host = new Uri(url).Host.Trim('[', ']');
                if (!host.Equals("localhost", StringComparison.OrdinalIgnoreCase) && !(IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip)))
                    throw new ArgumentException($"Only loopback addresses are served: {url}");
            }
            if (string.IsNullOrEmpty(builder.Configuration["admin-password"]))
                throw new ArgumentException("--admin-password is required");
            var server = new MobilityServer(builder.Configuration);
            builder.Services.AddSingleton(server);
            var app = builder.Build();
            server.Map(app);
            return app;
        }

        private string Setting(string name, string fallback = null)
        {
            return string.IsNullOrEmpty(settings[name]) ? fallback : settings[name];
        }

        private void Map(WebApplication app)
        {
            Device<GetServerRequest, GetServerResponse>(app, "/GetServer", (u, r) => new GetServerResponse()
            {
                Server = new ServerInfo()
                {
                    Description = Setting("description", "Wellanor test server"),
                    Purpose = Enum.Parse<ServerPurpose>(Setting("purpose", "Test"), true),
                    ServiceUrl = settings["urls"].Split(';')[0],
                    Version = Setting("version", "1.0.0"),
                    AppVersion = Setting("app-version", "1.0.0"),
                }
            });
            Device<GetConfigurationRequest, GetConfigurationResponse>(app, "/GetConfiguration", (u, r) => new GetConfigurationResponse()
            {
                Configuration = configurations.TryGetValue(u.Name, out var configuration) ? configuration : throw new ServerException(404, $"Keine Konfiguration für Benutzer {u.Name}.")
            });
            Device<SetConfigurationRequest, SetConfigurationResponse>(app, "/SetConfiguration", (u, r) =>
            {
                var configuration = r.ConfigurationMessage?.Configuration ?? throw new ServerException(400, "Keine Konfiguration übergeben.");
                foreach (var name in Names(r.ConfigurationMessage.Receiver))
                    configurations[name] = configuration;
                return new SetConfigurationResponse() { Transaction = NewTransaction(u) };
            });
            Device<CheckUpdateRequest, CheckUpdateResponse>(app, "/CheckUpdate", (u, r) => new CheckUpdateResponse()
            {
                AppxUrl = Setting("update-url"),
                Id = Setting("update-url") == null ? null : Setting("update-version"),
            });
            Device<SendRequest, SendResponse>(app, "/Send", (u, r) => new SendResponse() { Transaction = Deliver(u, r.Messages, i => i.Messages) });
            Device<SendChangeRequest, SendChangeResponse>(app, "/SendChanges", (u, r) => new SendChangeResponse() { Transaction = Deliver(u, r.ChangeMessages, i => i.Changes) });
            Device<SendConfirmationRequest, SendConfirmationResponse>(app, "/SendConfirmations", (u, r) => new SendConfirmationResponse() { Transaction = Deliver(u, r.ConfirmationMessages, i => i.Confirmations) });
            Device<SendSchemaRequest, SendSchemaResponse>(app, "/SendSchema", (u, r) =>
            {
                foreach (var message in r.Schemas ?? new QueueMessage[0])
                {
                    foreach (var name in Names(message.Receiver))
                    {
                        var schemas = InboxOf(name).Schemas;
                        schemas.RemoveAll(p => p.MessageType?.Name == message.MessageType?.Name);
                        schemas.Add(new Schema(message.MessageType, message.Owner ?? u) { Data = message.Data, ReceivingDate = DateTime.Now });
                    }
                }
                return new SendSchemaResponse() { Transaction = NewTransaction(u) };
            });
            Device<SendLogRequest, SendLogResponse>(app, "/SendLog", (u, r) =>
            {
                Logs.Add($"{u.Name} ({r.Context}): {r.LogData}");
                Console.WriteLine($"Log of {u.Name} ({r.Context}): {r.LogData?.Split('\n').Length ?? 0} line(s)");
                return new SendLogResponse();
            });
            Device<ReceiveRequest, ReceiveResponse>(app, "/Receive", (u, r) => new ReceiveResponse() { Messages = Take(InboxOf(u.Name).Messages) });
            Device<ReceiveChangesRequest, ReceiveChangesResponse>(app, "/ReceiveChanges", (u, r) => new ReceiveChangesResponse() { ChangeMessages = Take(InboxOf(u.Name).Changes) });
            Device<ReceiveConfirmationRequest, ReceiveConfirmationResponse>(app, "/ReceiveConfirmations", (u, r) => new ReceiveConfirmationResponse() { ConfirmationMessages = Take(InboxOf(u.Name).Confirmations) });
            Device<ReceiveCachedSchemasRequest, ReceiveCachedSchemasResponse>(app, "/ReceiveCachedSchemas", (u, r) => new ReceiveCachedSchemasResponse() { Schemas = InboxOf(u.Name).Schemas.ToArray() });
            Device<CreateUserRequest, CreateUserResponse>(app, "/CreateUser", (u, r) =>
            {
                Store(users, r.NewUser?.Name, r.NewUser?.Password);
                return new CreateUserResponse() { Transaction = NewTransaction(u) };
            });
            Device<CreateIdentificationRequest, CreateIdentificationResponse>(app, "/CreateIdentification", (u, r) =>
            {
                Store(identifications, r.NewIdentification?.Name, r.NewIdentification?.Password);
                return new CreateIdentificationResponse() { Transaction = NewTransaction(u) };
            });

            app.MapPost("/login", async (HttpContext c) =>
            {
                var body = await ReadJson(c);
                if ((string)body["username"] != Setting("admin-name", "admin") || (string)body["password"] != Setting("admin-password"))
                    return Results.Unauthorized();
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                lock (sync)
                    adminTokens.Add(token);
                return Results.Content(JsonConvert.SerializeObject(token), "application/json");
            });
            Admin(app, "POST", "/users", async c =>
            {
                var body = await ReadJson(c);
                return () => Store(users, (string)body["username"], (string)body["password"]);
            });
            Admin(app, "DELETE", "/users/{name}", c => Task.FromResult<System.Action>(() => Remove(users, Name(c))));
            Admin(app, "POST", "/users/{name}/config", async c =>
            {
                var data = new MemoryStream();
                await c.Request.Body.CopyToAsync(data);
                return () =>
                {
                    Find(users, Name(c));
                    configurations[Name(c)] = new Configuration() { Data = data.ToArray(), Version = ReadVersion(data.ToArray()) };
                };
            });
            Admin(app, "DELETE", "/users/{name}/config", c => Task.FromResult<System.Action>(() => Remove(configurations, Name(c))));
            Admin(app, "POST", "/identifications", async c =>
            {
                var body = await ReadJson(c);
                return () => Store(identifications, (string)body["username"], (string)body["password"]);
            });
            Admin(app, "DELETE", "/identifications/{name}", c => Task.FromResult<System.Action>(() => Remove(identifications, Name(c))));
            app.MapGet("/login/qr", (HttpContext c) =>
            {
                if (!IsAdmin(c))
                    return Results.Unauthorized();
                var q = c.Request.Query;
                var qr = new QrCodeLogin()
                {
                    Server = q["server"],
                    ClearUsername = bool.TryParse(q["clearUsername"], out var clearUsername) && clearUsername,
                    ClearIdentification = bool.TryParse(q["clearId"], out var clearId) && clearId,
                    Login = bool.TryParse(q["login"], out var login) && login,
                };
                try
                {
                    lock (sync)
                    {
                        if (!string.IsNullOrEmpty(q["user"]))
                        {
                            qr.Username = q["user"];
                            qr.UsernameHash = Find(users, qr.Username).Password;
                        }
                        if (!string.IsNullOrEmpty(q["id"]))
                        {
                            qr.Identification = q["id"];
                            qr.IdentificationHash = Find(identifications, qr.Identification).Password;
                        }
                    }
                }
                catch (ServerException ex)
                {
                    return Results.Text(ex.Message, statusCode: ex.Status);
                }
                return Results.Bytes(QrPng(qr.QrData), "image/png");
            });
        }

        /// <summary>
        /// A device call: the request is read with Newtonsoft; the reply is signed with the user's
        /// Ed25519 key and sealed in a secret box with the request's nonce and the user's key.
        /// </summary>
        private void Device<TRequest, TResponse>(WebApplication app, string path, Func<User, TRequest, TResponse> handle)
            where TRequest : BaseRequest
            where TResponse : BaseResponse, new()
        {
            app.MapPost(path, async (HttpContext c) =>
            {
                TRequest request;
                using (var reader = new StreamReader(c.Request.Body))
                {
                    try
                    {
                        request = JsonConvert.DeserializeObject<TRequest>(await reader.ReadToEndAsync());
                    }
                    catch (JsonException ex)
                    {
                        return Error<TResponse>(400, "Ungültige Anfrage.", ex.Message);
                    }
                }
                if (request?.RequestNonce?.Length != 24)
                    return Error<TResponse>(400, "Ungültige Anfrage.", "RequestNonce must hold 24 bytes.");
                TResponse response;
                User user;
                lock (sync)
                {
                    if (request.UserToken == null || !users.TryGetValue(request.UserToken, out user))
                        return Error<TResponse>(401, "Unbekannter Benutzer.", $"No user for token '{request.UserToken}'.");
                    try
                    {
                        response = handle(user, request);
                    }
                    catch (ServerException ex)
                    {
                        return Error<TResponse>(ex.Status, ex.Message, ex.Details);
                    }
                }
                var entity = JsonConvert.DeserializeObject<TResponse>(JsonConvert.SerializeObject(response));
                entity.ResponseSignature = Sodium.PublicKeyAuth.SignDetached(Encoding.UTF8.GetBytes(SignatureUtil.GetStringForSigning(entity)), user.SignKeyPair.PrivateKey);
                return Results.Bytes(Sodium.SecretBox.Create(JsonConvert.SerializeObject(entity), request.RequestNonce, user.PublicKey), "application/octet-stream");
            });
        }

        private static IResult Error<TResponse>(int status, string message, string details) where TResponse : BaseResponse, new()
        {
            var response = new TResponse() { Info = new ExceptionInfo() { ErrorMessage = message, ErrorDetails = details, ErrorCode = status } };
            return Results.Content(JsonConvert.SerializeObject(response), "application/json", Encoding.UTF8, status);
        }

        /// <summary>
        /// An admin call: the Bearer token of /login is required; the action runs under the lock.
        /// </summary>
        private void Admin(WebApplication app, string method, string path, Func<HttpContext, Task<System.Action>> handle)
        {
            app.MapMethods(path, new[] { method }, async (HttpContext c) =>
            {
                if (!IsAdmin(c))
                    return Results.Unauthorized();
                try
                {
                    var action = await handle(c);
                    lock (sync)
                        action();
                    return Results.Ok();
                }
                catch (ServerException ex)
                {
                    return Results.Text(ex.Message, statusCode: ex.Status);
                }
            });
        }

        private bool IsAdmin(HttpContext c)
        {
            var header = c.Request.Headers.Authorization.ToString();
            lock (sync)
                return header.StartsWith("Bearer ") && adminTokens.Contains(header.Substring(7));
        }

        private static async Task<JObject> ReadJson(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
            {
                try
                {
                    return JObject.Parse(await reader.ReadToEndAsync());
                }
                catch (JsonException ex)
                {
                    throw new BadHttpRequestException(ex.Message);
                }
            }
        }

        private static string Name(HttpContext c)
        {
            return (string)c.Request.RouteValues["name"];
        }

        private static void Store(Dictionary<string, User> store, string name, string password)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                throw new ServerException(400, "Name und Passwort sind erforderlich.");
            store[name] = new User() { Name = name, Password = PasswordHasher.Create(password) };
        }

        private static User Find(Dictionary<string, User> store, string name)
        {
            return store.TryGetValue(name, out var user) ? user : throw new ServerException(404, $"{name} ist unbekannt.");
        }

        private static void Remove<T>(Dictionary<string, T> store, string name)
        {
            if (!store.Remove(name))
                throw new ServerException(404, $"{name} ist unbekannt.");
        }

        private Inbox InboxOf(string name)
        {
            if (!inboxes.TryGetValue(name, out var inbox))
                inboxes[name] = inbox = new Inbox();
            return inbox;
        }

        private static IEnumerable<string> Names(User[] receivers)
        {
            return (receivers ?? new User[0]).Where(p => !string.IsNullOrEmpty(p?.Name)).Select(p => p.Name).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        private static T[] Take<T>(List<T> list)
        {
            var items = list.ToArray();
            list.Clear();
            return items;
        }

        private MessageTransaction NewTransaction(User sender)
        {
            var transaction = new MessageTransaction(Guid.NewGuid());
            transactionSenders[transaction.Id] = sender.Name;
            return transaction;
        }

        /// <summary>
        /// Queues each message for its receivers under one new transaction. A confirmation goes to
        /// the sender of the transaction it confirms, when that is known.
        /// </summary>
        private MessageTransaction Deliver<T>(User sender, T[] messages, Func<Inbox, List<T>> list) where T : QueueMessage
        {
            var transaction = NewTransaction(sender);
            foreach (var message in messages ?? new T[0])
            {
                message.Transaction = transaction;
                message.QueuedTimestamp = DateTime.Now;
                var receivers = Names(message.Receiver);
                if (message is ConfirmationMessage confirmation && confirmation.ConfirmedTransaction != null && transactionSenders.TryGetValue(confirmation.ConfirmedTransaction.Id, out var confirmed))
                    receivers = new[] { confirmed };
                foreach (var name in receivers)
                    list(InboxOf(name)).Add(message);
            }
            return transaction;
        }

        private static string ReadVersion(byte[] zip)
        {
            try
            {
                using (var archive = new ZipArchive(new MemoryStream(zip)))
                using (var stream = archive.Entries.First(p => p.Name.Equals("config.xml", StringComparison.OrdinalIgnoreCase)).Open())
                    return XDocument.Load(stream).Root.Element("app")?.Element("version")?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] QrPng(string text)
        {
            var writer = new BarcodeWriterPixelData()
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions() { Width = 300, Height = 300, Margin = 2, CharacterSet = "UTF-8" }
            };
            var pixels = writer.Write(text);
            using (var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul)))
            {
                Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                    return data.ToArray();
            }
        }
    }
}
