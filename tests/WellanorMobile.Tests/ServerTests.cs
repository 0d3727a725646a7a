using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Service;
using Xunit;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// TransferHandler and AdminTransferHandler against the server replacement.
    /// </summary>
    [Collection("server")]
    public class ServerTests
    {
        private readonly ServerFixture fixture;

        public ServerTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The server is shared by every test in the "server" collection, so each test adds a
        /// driver under a fresh name and its queues start empty.
        /// </summary>
        private User AddDriver() => fixture.AddUser(ServerFixture.NewName("driver"));

        /// <summary>
        /// Only the owner's name is copied into the type, so the owner's password is never sent
        /// along with it.
        /// </summary>
        private static MessageType Order(User owner) => new MessageType { Name = "order", Owner = new User { Name = owner.Name } };

        [Fact]
        public void ServerInfoAndUpdateCheck()
        {
            var transfer = fixture.Transfer(AddDriver());
            var server = transfer.GetServer().Server;
            // These are the values the server replacement is started with.
            Assert.Equal(("Testserver", ServerPurpose.Test, "1.0.0"), (server.Description, server.Purpose, server.Version));
            var update = transfer.CheckUpdate();
            // No update is configured on the shared server, so both fields come back null.
            Assert.Null(update.AppxUrl);
            Assert.Null(update.Id);
        }

        [Fact]
        public async Task ConfigurationGoesToItsReceivers()
        {
            var driver = fixture.Transfer(AddDriver());
            // Before any configuration is set, the server answers 404 and names the user in its
            // message.
            var error = await Assert.ThrowsAsync<HttpResponseException>(() => driver.GetConfigurationAsync());
            Assert.Equal((404, $"Keine Konfiguration für Benutzer {driver.User.Name}."), (error.ErrorCode, error.Error));

            var package = ServerFixture.ConfigPackage();
            Assert.NotNull((await fixture.Transfer(fixture.Office).SetConfigurationAsync(new[] { new User { Name = driver.User.Name } }, package)).Transaction);
            var configuration = (await driver.GetConfigurationAsync()).Configuration;
            Assert.Equal(package, configuration.Data);
            Assert.Equal("1.0.0", configuration.Version);
        }

        [Fact]
        public async Task MessagesChangesAndConfirmationsReachTheirReceivers()
        {
            var driverUser = AddDriver();
            var driver = fixture.Transfer(driverUser);
            var office = fixture.Transfer(fixture.Office);

            var sent = await office.SendAsync(new[] { new Message(Order(driverUser), fixture.Office) { Data = "<order/>", SendConfirmation = true } });
            var received = Assert.Single((await driver.ReceiveAsync()).Messages);
            Assert.Equal((sent.Transaction.Id, "<order/>", "office", true), (received.Transaction.Id, received.Data, received.Sender.Name, received.SendConfirmation));
            // A message is handed out only once; a second receive finds the queue empty.
            Assert.Empty((await driver.ReceiveAsync()).Messages);

            // The confirmation names the driver's own type owner, yet goes to the sender of the confirmed transaction.
            await driver.SendConfirmationsAsync(new[] { new ConfirmationMessage(received.MessageType, driverUser, received.Transaction) });
            // The office's queues are shared with other tests, so only the confirmation owned by
            // this driver is taken.
            var confirmation = Assert.Single((await office.ReceiveConfirmationsAsync()).ConfirmationMessages, p => p.Owner.Name == driverUser.Name);
            Assert.Equal(sent.Transaction.Id, confirmation.ConfirmedTransaction.Id);

            var change = new ChangeMessage(Order(fixture.Office), driverUser);
            change.AddChange("/order/status", "done");
            var changeSent = await driver.SendChangesAsync(new[] { change });
            var changes = (await office.ReceiveChangesAsync()).ChangeMessages.Where(p => p.Owner.Name == driverUser.Name);
            Assert.Equal(changeSent.Transaction.Id, Assert.Single(changes).Transaction.Id);
            Assert.Contains("<value>done</value>", changes.Single().Data);
            // Changes are handed out only once, like messages.
            Assert.DoesNotContain((await office.ReceiveChangesAsync()).ChangeMessages, p => p.Owner.Name == driverUser.Name);
        }

        [Fact]
        public void CachedSchemasStayAndTheLatestOfATypeWins()
        {
            var driverUser = AddDriver();
            var office = fixture.Transfer(fixture.Office);
            // The same type is sent twice; only the later schema should remain.
            foreach (var n in new[] { 1, 2 })
                office.SendSchema(new[] { new QueueMessage { MessageType = Order(driverUser), Owner = fixture.Office, Receiver = new[] { new User { Name = driverUser.Name } }, Data = $"<order><n>{n}</n></order>" } });

            var driver = fixture.Transfer(driverUser);
            // Reading twice shows that cached schemas are not taken out of the cache by a read.
            for (var i = 0; i < 2; i++)
            {
                var schema = Assert.Single(driver.ReceiveCachedSchemas().Schemas);
                Assert.Equal(("<order><n>2</n></order>", "order", "office"), (schema.Data, schema.MessageType.Name, schema.Owner.Name));
            }
        }

        [Fact]
        public async Task UsersAndIdentificationsCreatedByADevice()
        {
            var office = fixture.Transfer(fixture.Office);
            var user = new User { Name = ServerFixture.NewName("new"), Password = PasswordHasher.Create("new-pw") };
            var identification = new Identification { Name = ServerFixture.NewName("id"), Password = PasswordHasher.Create("id-pw") };
            Assert.NotNull((await office.CreateUserAsync(user)).Transaction);
            Assert.NotNull((await office.CreateIdentificationAsync(identification)).Transaction);

            await fixture.Transfer(user).SendLogAsync("line 1", "Test");
            // The server logs each line as "name (category): text".
            Assert.Contains($"{user.Name} (Test): line 1", fixture.Server.Logs);
            var qr = QrCodeLogin.FromData(ServerFixture.DecodeQr(fixture.Admin.CreateQrCode(fixture.Token, fixture.Url, null, true, identification.Name, false, false)));
            // With a null user name, the code carries no user name but does carry the
            // identification's stored password hash.
            Assert.Equal((identification.Password, true, null), (qr.IdentificationHash, qr.ClearUsername, qr.Username));
        }

        [Fact]
        public async Task ServerErrorsArriveWithTheServersMessage()
        {
            var error = await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Transfer(new User { Name = "nobody", Password = "x" }).ReceiveAsync());
            Assert.Equal(("Unbekannter Benutzer.", 401), (error.Message, error.ErrorCode));
            // The details carry the unknown name, while the message is the server's own text.
            Assert.Contains("nobody", error.Details);
        }

        [Fact]
        public async Task VerifiedRepliesCarryingAnErrorArriveWithThatError()
        {
            var user = new User { Name = "driver", Password = PasswordHasher.Create("pw") };
            // Port 0 makes the system pick an unused port; stopping the listener frees it for the
            // HttpListener below.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (var listener = new HttpListener())
            {
                // HttpListener prefixes must end with "/".
                listener.Prefixes.Add(url + "/");
                listener.Start();
                var reply = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    // The request's nonce is read because the reply has to be sealed with it.
                    var request = JsonConvert.DeserializeObject<GetServerRequest>(new StreamReader(context.Request.InputStream).ReadToEnd());
                    var entity = new GetServerResponse { Info = new ExceptionInfo { ErrorMessage = "Gesperrt.", ErrorDetails = "locked", ErrorCode = 423 } };
                    // The reply is signed with the user's own key pair, so the client can verify
                    // it and must then report the error held in Info.
                    entity.ResponseSignature = Sodium.PublicKeyAuth.SignDetached(Encoding.UTF8.GetBytes(SignatureUtil.GetStringForSigning(entity)), user.SignKeyPair.PrivateKey);
                    var sealedReply = Sodium.SecretBox.Create(JsonConvert.SerializeObject(entity), request.RequestNonce, user.PublicKey);
                    await context.Response.OutputStream.WriteAsync(sealedReply);
                    context.Response.Close();
                });
                var error = await Assert.ThrowsAsync<HttpResponseException>(() => new TransferHandler(user, null, url).GetServerAsync());
                // Awaiting the reply task lets any failure inside the fake server fail the test
                // before the listener is disposed.
                await reply;
                Assert.Equal(("Gesperrt.", "locked", 423), (error.Message, error.Details, error.ErrorCode));
            }
        }

        [Fact]
        public async Task RepliesThatDoNotVerifyAreRefused()
        {
            var driver = AddDriver();
            var otherPassword = new User { Name = driver.Name, Password = PasswordHasher.Create("other") };
            // A reply the client cannot open or verify gives error code -1, never a server status
            // code. Here the other password keeps the box from opening.
            Assert.Equal(-1, (await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Transfer(otherPassword).GetServerAsync())).ErrorCode);
            // Same password, so the box opens; the name differs in case, so the signature key does.
            var otherName = new User { Name = driver.Name.ToUpperInvariant(), Password = driver.Password };
            Assert.Equal(-1, (await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Transfer(otherName).GetServerAsync())).ErrorCode);
        }

        [Fact]
        public async Task AdminProvisionsUsersConfigurationsAndQrLogins()
        {
            // One handler is given a trailing slash and the other is not, so both URL forms are
            // exercised.
            var admin = new AdminTransferHandler(fixture.Url + "/");
            var token = admin.Login("admin", ServerFixture.AdminPassword);
            var name = ServerFixture.NewName("driver");
            admin.InsertOrUpdateUser(token, name, "first");
            // A second insert for the same name updates the password, so only "second" logs in.
            admin.InsertOrUpdateUser(token, name, "second");
            admin.InsertOrUpdateIdentification(token, name + "-id", "id-pw");
            var package = ServerFixture.ConfigPackage();
            admin.InsertOrUpdateUserConfig(token, name, package);
            var user = new User { Name = name, Password = PasswordHasher.Create("second") };
            Assert.Equal(package, fixture.Transfer(user).GetConfiguration().Configuration.Data);

            var qr = QrCodeLogin.FromData(ServerFixture.DecodeQr(admin.CreateQrCode(token, fixture.Url, name, false, name + "-id", false, true)));
            // The code carries the user's password hash and the hash of the identification
            // password, both made with PasswordHasher.
            Assert.Equal((fixture.Url, name, user.Password, name + "-id", PasswordHasher.Create("id-pw"), true), (qr.Server, qr.Username, qr.UsernameHash, qr.Identification, qr.IdentificationHash, qr.Login));

            admin.DeleteUserConfig(token, name);
            await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Transfer(user).GetConfigurationAsync());
            admin.DeleteIdentification(token, name + "-id");
            // The synchronous admin calls wrap failures in an AggregateException. Once the
            // identification is gone, the QR code can no longer be made.
            Assert.Throws<AggregateException>(() => admin.CreateQrCode(token, fixture.Url, name, false, name + "-id", false, true));
            admin.DeleteUser(token, name);
            Assert.Equal(401, (await Assert.ThrowsAsync<HttpResponseException>(() => fixture.Transfer(user).GetServerAsync())).ErrorCode);
        }

        [Fact]
        public void AdminCallsWithAWrongPasswordOrTokenAreRefused()
        {
            var admin = new AdminTransferHandler(fixture.Url);
            // The HttpRequestException inside carries the HTTP status, 401 for both a wrong
            // password and an unknown token.
            var error = Assert.Throws<AggregateException>(() => admin.Login("admin", "wrong")).InnerException;
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpRequestException>(error).StatusCode);
            error = Assert.Throws<AggregateException>(() => admin.InsertOrUpdateUser("not-a-token", "intruder", "pw")).InnerException;
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpRequestException>(error).StatusCode);
            Assert.Throws<AggregateException>(() => fixture.Transfer(new User { Name = "intruder", Password = PasswordHasher.Create("pw") }).GetServer());
        }
    }
}
