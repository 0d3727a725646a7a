using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Exceptions;
using Wellanor.Mobile.UI;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Locations;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Utils;
using Xunit;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// The app's UserContext logging in and syncing against the server replacement.
    /// </summary>
    [Collection("server")]
    public class UserContextTests
    {
        private readonly ServerFixture fixture;

        public UserContextTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The server is a parameter so that tests running their own server can log in there too.
        /// </summary>
        private static async Task<DriverApp> LoggedIn(ServerFixture server)
        {
            var app = new DriverApp();
            await app.Context.Login(server.AddDriver());
            return app;
        }

        private void SendOrder(DriverApp app, string text, bool confirm = false, string type = "order")
        {
            // The type's owner is the driver, so the office's message is delivered to that driver.
            var order = new MessageType { Name = type, Owner = new User { Name = app.Context.User.Name } };
            fixture.Transfer(fixture.Office).Send(new[] { new Message(order, fixture.Office) { Data = $"<order><text>{text}</text><status>open</status></order>", SendConfirmation = confirm } });
        }

        /// <summary>
        /// Submits the order form and sets /order/status, given URL-encoded in the action, to the
        /// given status.
        /// </summary>
        private static Task Submit(DriverApp app, string status) =>
            app.Context.ProcessAction("#action|data#func|submit#formorder~%2Forder%2Fstatus|" + status, app.Context.Configuration.MessageTypes["order"]);

        private List<T> OfficeReceives<T>(DriverApp app, Func<TransferHandler, IEnumerable<T>> receive) where T : QueueMessage =>
            receive(fixture.Transfer(fixture.Office)).Where(p => p.Owner?.Name == app.Context.User.Name).ToList();

        [Fact]
        public async Task LoginOnline()
        {
            var app = new DriverApp();
            var loginData = fixture.AddDriver();
            var progress = new List<string>();
            var completed = new List<bool>();
            app.Context.OperationProgress += (s, e) => progress.Add(e.ProgressMessage);
            app.Context.OperationCompleted += (s, e) => completed.Add(e.Successful);
            await app.Context.Login(loginData);

            var storage = app.Device.Storage;
            Assert.True(app.Context.IsInitialized);
            Assert.Equal(("Testserver", false), (app.Context.ServerInfo.Description, app.Context.ServerInfo.FromCache));
            Assert.Equal("Testserver", storage.ReadServerInfo(fixture.Url).Description);
            // The movement threshold of 20 is taken from the loaded configuration.
            Assert.Equal(("Wellanor Example", ConfigLoadingType.Server, 20), (app.Context.Configuration.Name, app.Context.Configuration.LoadingType, app.Location.MovementThreshold));
            Assert.Contains("mob.data.submit", storage.ReadContentAsString(app.Context.ServerInfo, app.Context.User, "start.html"));
            var stored = storage.ReadLoginData(fixture.Url);
            Assert.Equal((app.Context.User.Name, PasswordHasher.Create("pw"), "truck", PasswordHasher.Create("truck-pw")), (stored.Username, stored.Password, stored.Identification, stored.IdentificationPassword));
            // Login clears the password from the given login data once it has been used.
            Assert.Null(loginData.Password);
            // Login reports exactly five progress steps and two completions. Changing these steps
            // breaks this count.
            Assert.Equal(5, progress.Count);
            Assert.Equal(new[] { true, true }, completed);
            // The tasks are started in this order, and each one is bound to the same context.
            Assert.Equal(new[] { typeof(SendMessagesTask), typeof(ReceiveMessagesTask), typeof(SendLogTask), typeof(LocationTask) }, app.Launcher.Started.Select(p => p.GetType()));
            Assert.All(app.Launcher.Started, p => Assert.Same(app.Context, p.Context));
        }

        [Fact]
        public async Task LoginRefusedWhenAFieldIsEmpty()
        {
            var app = new DriverApp();
            var completed = new List<bool>();
            app.Context.OperationCompleted += (s, e) => completed.Add(e.Successful);
            var error = await Assert.ThrowsAsync<UserNotValidException>(() => app.Context.Login(new LoginData { Server = fixture.Url, Username = "driver", Password = "" }));
            Assert.Equal("Bitte Benutzer und Passwort eingeben.", error.Message);
            error = await Assert.ThrowsAsync<UserNotValidException>(() => app.Context.Login(new LoginData { Server = fixture.Url, Username = "driver", Password = "pw", Identification = "truck" }));
            Assert.Equal("Bitte Identifikation und Passwort eingeben.", error.Message);
            // Without a server address the login fails with a ServerNotValidException, even when
            // all credentials are given.
            var serverError = await Assert.ThrowsAsync<ServerNotValidException>(() => app.Context.Login(new LoginData { Username = "driver", Password = "pw", Identification = "truck", IdentificationPassword = "x" }));
            Assert.Equal("Bitte Serveradresse eingeben.", serverError.Message);
            // Each refused login still raises OperationCompleted, with false.
            Assert.Equal(new[] { false, false, false }, completed);
            Assert.False(app.Context.IsInitialized);
        }

        /// <summary>
        /// Logs a driver in on a server of its own, stops that server and gives the device and
        /// the login data again.
        /// </summary>
        private static async Task<(LibraryFixture Device, LoginData LoginData)> OnceOnlineThenServerDown()
        {
            // This driver gets a server of its own, so stopping it leaves the shared server
            // running.
            var server = ServerFixture.With();
            var app = new DriverApp();
            var loginData = server.AddDriver();
            await app.Context.Login(loginData);
            server.Dispose();
            // The passwords are given again in clear text because Login nulled the password in the
            // first login data.
            return (app.Device, new LoginData { Server = server.Url, Username = loginData.Username, Password = "pw", Identification = "truck", IdentificationPassword = "truck-pw" });
        }

        [Fact]
        public async Task LoginOfflineFromCachedServerInfoAndLoginData()
        {
            var (device, loginData) = await OnceOnlineThenServerDown();
            var app = new DriverApp(device);
            await app.Context.Login(loginData);

            Assert.True(app.Context.IsInitialized);
            Assert.Equal(("Testserver", true), (app.Context.ServerInfo.Description, app.Context.ServerInfo.FromCache));
            // With the server down, the configuration comes from local storage.
            Assert.Equal(("Wellanor Example", ConfigLoadingType.LocalStorage), (app.Context.Configuration.Name, app.Context.Configuration.LoadingType));
        }

        [Fact]
        public async Task LoginOfflineRefusedWithAWrongPassword()
        {
            var (device, loginData) = await OnceOnlineThenServerDown();
            var app = new DriverApp(device);
            // Offline, the identification password is checked against the login data stored at the
            // first login.
            loginData.IdentificationPassword = "wrong";
            var error = await Assert.ThrowsAsync<UserNotValidException>(() => app.Context.Login(loginData));
            Assert.StartsWith("Die Offline-Anmeldung ist ungültig", error.Message);
            Assert.False(app.Context.IsInitialized);
        }

        [Fact]
        public async Task SendMessagesSendsPlainAndChangeMessagesOfTheConnectionsQueues()
        {
            // A German culture would write 50.5 as "50,5". The later check for "<lat>50.5</lat>"
            // therefore shows that positions are written culture-independently.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var app = await LoggedIn(fixture);
            SendOrder(app, "Container abholen");
            await new ReceiveMessagesTask { Context = app.Context }.Process();
            await Submit(app, "done");
            app.Location.Position = new Location(50.5, 8.25, DateTime.Now);
            await new LocationTask { Context = app.Context }.Process();
            // Two messages are queued: the change from the submit and the location.
            Assert.Equal(2, app.Context.NoOfMessages);

            app.Device.ClientInfo.Connection = InternetConnectionType.SlowWWAN;
            await new SendMessagesTask { Context = app.Context }.Process();
            // On a slow WWAN connection nothing is sent and the queue stays as it is.
            Assert.Equal(2, app.Context.NoOfMessages);
            Assert.Empty(OfficeReceives(app, t => t.ReceiveChanges().ChangeMessages));

            app.Device.ClientInfo.Connection = InternetConnectionType.WLAN;
            await new SendMessagesTask { Context = app.Context }.Process();
            Assert.Equal(0, app.Context.NoOfMessages);
            var location = Assert.Single(OfficeReceives(app, t => t.Receive().Messages));
            Assert.Equal((Location.MESSAGETYPENAME, "office"), (location.MessageType.Name, location.Receiver.Single().Name));
            Assert.Contains("<lat>50.5</lat>", location.Data);
            var change = Assert.Single(OfficeReceives(app, t => t.ReceiveChanges().ChangeMessages));
            Assert.Contains("<value>done</value>", change.Data);
            Assert.Contains($"<user>{app.Context.User.Name}</user>", change.Data);
        }

        [Fact]
        public async Task SendMessagesKeepsWhatTheServerDidNotTake()
        {
            var (device, loginData) = await OnceOnlineThenServerDown();
            var app = new DriverApp(device);
            await app.Context.Login(loginData);
            app.Location.Position = new Location(50.5, 8.25, DateTime.Now);
            await new LocationTask { Context = app.Context }.Process();
            // The server is down, so the location stays queued rather than being dropped.
            await new SendMessagesTask { Context = app.Context }.Process();
            Assert.Equal(1, app.Context.NoOfMessages);
        }

        [Fact]
        public async Task ReceiveRaisesFreetextStoresSchemasWithPendingChangesAndConfirms()
        {
            var app = await LoggedIn(fixture);
            var freetexts = new List<string>();
            app.Context.FreetextReceived += (s, e) => freetexts.Add(e);
            SendOrder(app, "first");
            await new ReceiveMessagesTask { Context = app.Context }.Process();
            // This change to "first" is still pending when "second" arrives.
            await Submit(app, "done");

            SendOrder(app, "second", true);
            SendOrder(app, "Bitte melden", type: MessageType.TYPE_FREETEXT);
            await new ReceiveMessagesTask { Context = app.Context }.Process();

            Assert.True(app.Context.LastOperationSuccessful);
            Assert.Contains("Bitte melden", Assert.Single(freetexts));
            // Only one schema is kept for the type: the newer order, with the pending status
            // change applied. The freetext raises an event and is not stored.
            var schema = Assert.Single(app.Device.Storage.ReadSchemas(app.Context.ServerInfo, app.Context.User));
            Assert.Equal("order", schema.MessageType.Name);
            Assert.Contains("<text>second</text>", schema.Data);
            Assert.Contains("<status>done</status>", schema.Data);
            Assert.Contains("\"status\":\"done\"", await app.Context.GetJSON(schema.MessageType));
            // "second" was sent with SendConfirmation, so receiving it sends a confirmation back
            // to the office.
            var confirmation = Assert.Single(OfficeReceives(app, t => t.ReceiveConfirmations().ConfirmationMessages));
            Assert.Equal("order", confirmation.MessageType.Name);
        }

        [Fact]
        public async Task SendLogSendsAndClearsTheLog()
        {
            var app = await LoggedIn(fixture);
            Assert.Contains("User login for", app.Context.Log.GetAsText());
            await new SendLogTask { Context = app.Context }.Process();
            // The log is sent under the category "Device" and then cleared.
            Assert.Contains(fixture.Server.Logs, p => p.StartsWith($"{app.Context.User.Name} (Device): ") && p.Contains("User login for"));
            Assert.Empty(app.Context.Log.GetAsText());
        }

        [Fact]
        public async Task CheckUpdateAnswersTheServersUpdateOrNone()
        {
            // This server is configured with an update, unlike the shared one.
            using (var server = ServerFixture.With("--update-url", "http://127.0.0.1/wellanor-1.1.0.apk", "--update-version", "1.1.0"))
            {
                var app = await LoggedIn(server);
                var update = await app.Context.CheckUpdate();
                Assert.Equal(("http://127.0.0.1/wellanor-1.1.0.apk", "1.1.0"), (update.AppxUrl, update.Id));
                app.Device.ClientInfo.Connection = InternetConnectionType.SlowWWAN;
                // On a slow WWAN connection no update is reported, although the server has one.
                Assert.Null(await app.Context.CheckUpdate());
            }
            Assert.Null(await (await LoggedIn(fixture)).Context.CheckUpdate());
        }

        [Fact]
        public async Task LogoutSendsQueuedMessagesAndStopsTheTasks()
        {
            var app = await LoggedIn(fixture);
            app.Location.Position = new Location(50.5, 8.25, DateTime.Now);
            await new LocationTask { Context = app.Context }.Process();
            await app.Context.Logout();

            // Logout first sends the queued location, so the queue is empty and the office
            // receives it.
            Assert.Equal(0, app.Context.NoOfMessages);
            Assert.Single(OfficeReceives(app, t => t.Receive().Messages));
            Assert.True(app.Launcher.Stopped);
            Assert.False(app.Context.IsInitialized);
        }
    }
}
