using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.Model.Exceptions;
using Wellanor.Mobile.UI;
using Wellanor.Mobile.UI.Action;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Data;
using Wellanor.Mobile.UI.Extensions;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.UI.Utils;
using Wellanor.Mobile.UI.Web;
using Xunit;

namespace WellanorMobile.Tests
{
    public class LibraryTests
    {
        static readonly User Driver = new User { Name = "driver", Password = PasswordHasher.Create("pw") };
        /// <summary>
        /// Configuration here is loaded with local storage forced, so nothing needs this URL to
        /// answer.
        /// </summary>
        static readonly ServerInfo Server = new ServerInfo { Description = "test", ServiceUrl = "http://127.0.0.1:1" };

        [Fact]
        public void QrCodeLoginRoundTrip()
        {
            var data = new QrCodeLogin { Server = "http://127.0.0.1:5000", Username = "driver", UsernameHash = "$V1$x", Login = true }.QrData;
            var read = QrCodeLogin.FromData(data);
            Assert.Equal("driver", read.Username);
            Assert.Equal("$V1$x", read.UsernameHash);
            Assert.True(read.Login);
            Assert.False(read.ClearUsername);
            // A false ClearUsername is left out of the QR data entirely.
            Assert.DoesNotContain("ClearUsername", data);
        }

        [Fact]
        public void ChangesApplyToSchema()
        {
            var type = new MessageType { Name = "tour.v1" };
            var change = new ChangeMessage(type, Driver);
            change.AddChange("/tour/stop/qty", "5");
            // A path with no matching element is ignored, not created; other elements stay as they
            // were.
            change.AddChange("/tour/missing", "x");
            var schema = change.ApplyToSchema(new Schema(type, Driver) { Data = "<tour><stop><qty>1</qty><name>A</name></stop></tour>" });
            var doc = XDocument.Parse(schema.Data);
            Assert.Equal("5", doc.Root.Element("stop").Element("qty").Value);
            Assert.Equal("A", doc.Root.Element("stop").Element("name").Value);
            Assert.Null(doc.Root.Element("missing"));
            // Message text with XML special characters must survive CreateXml's escaping and come
            // back unchanged.
            Assert.Equal("a < b & c", XDocument.Parse(ExceptionSchema.CreateXml(new Exception("a < b & c"))).Root.Element("message").Value);
        }

        static async Task<UserConfiguration> LoadConfig(LibraryFixture fixture, string configXml)
        {
            // Each call replaces the stored package; the later lookup of "START.html" shows that
            // file names match without regard to case.
            fixture.Storage.PrepareUserStorage(Server, Driver, LibraryFixture.Zip(("Config/Config.xml", configXml), ("start.html", "<html><body/></html>")));
            var transfer = new TransferHandler(Driver, null, Server.ServiceUrl);
            // Passing true gives ConfigLoadingType.ForceLocalStorage, as asserted below.
            return await new UserConfigurationParser(fixture.Container, Server, transfer).Load(new UserContext(fixture.Container), true);
        }

        [Fact]
        public async Task ConfigurationPackageIsStoredAndParsed()
        {
            var fixture = new LibraryFixture();
            var config = await LoadConfig(fixture, LibraryFixture.ConfigXml);

            Assert.Equal("Tour", config.Name);
            // From "1.2.3" the minor version is 2.
            Assert.Equal(2, config.Version.MinorVersion);
            Assert.Equal(SeverityLevel.Info, config.LogLevel);
            Assert.Equal(ConfigLoadingType.ForceLocalStorage, config.LoadingType);
            Assert.Equal(25, config.GpsMovementThreshold);
            var queue = Assert.Single(config.Queues);
            // Carrier, though listed in the configuration, is not kept.
            Assert.Equal(new[] { InternetConnectionType.WLAN, InternetConnectionType.FastWWAN }, queue.ConnectionTypes);
            var tour = config.MessageTypes["tour.v1"];
            Assert.Equal("office", tour.Owner.Name);
            Assert.Same(queue, config.MessageQueues[tour]);
            // Pages keep the order of the html file list.
            Assert.Equal(new[] { "start.html", "error.html" }, config.HtmlPages[tour].Select(p => p.Filename));
            Assert.Equal(config.MessageTypes["log.v1"], config.GetMessageTypeByFilename("log.html"));
            Assert.IsType<StatusExtension>(Assert.Single(config.SchemaExtensions[tour]));
            Assert.IsType<LocationExtension>(Assert.Single(config.MessageExtensions[tour]));
            var task = Assert.IsType<SendMessagesTask>(Assert.Single(config.BackgroundWorkerTasks));
            Assert.Equal(30, task.Interval);
            Assert.Equal(ProcessType.Background, task.ProcessType);
            Assert.Equal("<html><body/></html>", fixture.Storage.ReadContentAsString(Server, Driver, "START.html"));

            // A configuration without an app section is rejected with
            // ConfigurationParserException.
            await Assert.ThrowsAsync<ConfigurationParserException>(() => LoadConfig(fixture, "<config><defaults/></config>"));
        }

        [Fact]
        public void PendingChangesAreReappliedOverReceivedData()
        {
            var fixture = new LibraryFixture();
            var type = new MessageType { Name = "tour.v1" };
            var queue = new Queue("main");
            var config = new UserConfiguration();
            config.MessageTypes.Add(type.Name, type);
            config.MessageQueues.Add(type, queue);
            config.Queues.Add(queue);
            var queues = new QueueManager(fixture.Container, Server, Driver, config);
            var schemas = new SchemaManager(fixture.Container, queues, Server, Driver, config);
            var received = 0;
            schemas.OnDataReceived += (s, e) => received++;

            var change = new ChangeMessage(type, Driver);
            change.AddChange("/tour/state", "done");
            // The change is queued before any data arrives; on receipt it is applied again, so
            // "open" becomes "done" while km stays 12.
            queues.Save(change, false);
            schemas.CreateOrModify(new Message(type, Driver) { Data = "<tour><state>open</state><km>12</km></tour>" });
            // A type absent from the configuration raises no event and stores no schema.
            schemas.CreateOrModify(new Message(new MessageType { Name = "other" }, Driver) { Data = "<x/>" });

            Assert.Equal(1, received);
            Assert.Null(schemas.Get(new MessageType { Name = "other" }));
            // Element values come out as JSON strings, so 12 becomes "12".
            Assert.Equal("{\"tour\":{\"state\":\"done\",\"km\":\"12\"}}", schemas.GetJson(type));
            // Reapplying the change leaves it in the queue.
            Assert.IsType<ChangeMessage>(Assert.Single(queues.LoadChanges()));
            Assert.Contains("done", Assert.Single(fixture.Storage.ReadSchemas(Server, Driver)).Data);
        }

        [Fact]
        public void StorageKeepsMessagesSchemasFilesAndLogins()
        {
            var fixture = new LibraryFixture();
            var storage = fixture.Storage;
            var type = new MessageType { Name = "tour.v1" };
            Queue main = new Queue("main"), other = new Queue("other");
            var message = new Message(type, Driver) { Data = "<a/>" };
            storage.WriteMessage(Server, Driver, message, main);
            storage.WriteMessage(Server, Driver, new ChangeMessage(type, Driver), other);
            // Another user's message is not counted for Driver.
            storage.WriteMessage(Server, new User { Name = "someone" }, new Message(type, Driver), main);

            Assert.Equal(message.Id, Assert.Single(storage.ReadMessages(Server, Driver, new[] { main })).Id);
            Assert.IsType<ChangeMessage>(Assert.Single(storage.ReadMessages(Server, Driver, new[] { other })));
            Assert.Equal(2, storage.GetNoOfMessages(Server, Driver, new[] { main, other }));
            storage.RemoveMessage(Server, Driver, message, main);
            Assert.Equal(1, storage.GetNoOfMessages(Server, Driver, new[] { main, other }));

            storage.WriteSchema(Server, Driver, new Schema(type, Driver) { Data = "<old/>" });
            // A second schema of the same type replaces the first.
            storage.WriteSchema(Server, Driver, new Schema(type, Driver) { Data = "<new/>" });
            Assert.Equal("<new/>", Assert.Single(storage.ReadSchemas(Server, Driver)).Data);

            // "pages/" is a folder entry; "Start.html" is then found as "start.html".
            storage.PrepareUserStorage(Server, Driver, LibraryFixture.Zip(("pages/", ""), ("pages/Start.html", "start"), ("config.xml", "<config/>")));
            Assert.Equal("start", storage.ReadContentAsString(Server, Driver, "pages/start.html"));
            Assert.Equal("<config/>", storage.ReadConfig(Server, Driver));

            storage.WriteServerInfo(new ServerInfo { Description = "Main", ServiceUrl = "http://Host:5000/MessageService.svc" });
            Assert.Equal("Main", storage.ReadServerInfo("http://host:5000").Description);
            Assert.Null(storage.ReadServerInfo("http://elsewhere"));
            storage.WriteLoginData(new LoginData { Server = "http://HOST:5000", Username = "old" });
            storage.WriteLoginData(new LoginData { Server = "http://host:5000/messageservice.svc", Username = "driver" });
            storage.WriteLoginData(new LoginData { Server = "http://second", Username = "other" });
            // Login data for the same host replaces earlier data whatever the case or path, so
            // "old" is gone.
            Assert.Equal("driver", storage.ReadLoginData("http://host:5000").Username);

            // ClearDevice removes schemas and login data.
            storage.ClearDevice(Driver);
            Assert.Empty(storage.ReadSchemas(Server, Driver));
            Assert.Null(storage.ReadLoginData());
            Assert.Throws<NullReferenceException>(() => storage.ReadConfig(Server, Driver));
        }

        [Fact]
        public void LoggerWritesFromItsLevelUp()
        {
            var fixture = new LibraryFixture();
            var log = fixture.Logger;
            log.ServerInfo = Server;
            log.DeviceID = "device-1";
            log.LoginData = new LoginData { Username = "driver", Identification = "truck" };
            // At Warn, Debug and Info are dropped, so two lines remain.
            log.SeverityLevel = SeverityLevel.Warn;
            log.Debug("debug");
            log.Info("info");
            log.Warn("warn");
            log.Error("error", new InvalidOperationException("boom"));

            var lines = log.GetAsText().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            // Text lines end with device, user, identification, level and message, split by ';';
            // an exception's message follows the text after ": ".
            Assert.EndsWith(";device-1;driver;truck;Warn;warn", lines[0]);
            Assert.EndsWith(";Error;error: boom", lines[1]);
            Assert.Equal(SeverityLevel.Error, log.GetLastEvent().Severity);
            Assert.Equal(2, XDocument.Parse(log.GetAsXml()).Root.Elements("message").Count());
            log.ClearLog();
            Assert.Empty(log.GetAsText());
        }

        [Fact]
        public async Task ActionManagerParsesAndDispatches()
        {
            var actions = new ActionManager(new UserContext(new LibraryFixture().Container));
            // Arguments come as "#name|value" pairs with URL-encoded values: "%20" gives a space
            // and "%23" a '#', which must be encoded inside a value.
            var error = await Assert.ThrowsAsync<Exception>(() => actions.Process("#action|log#func|throwerror#msg|Fehler%20%231", null));
            Assert.Equal("Fehler #1", error.Message);
            // A call without an action name is rejected, and an unknown name is quoted in the
            // error.
            error = await Assert.ThrowsAsync<Exception>(() => actions.Process("#func|clear", null));
            Assert.Contains("No action name", error.Message);
            error = await Assert.ThrowsAsync<Exception>(() => actions.Process("#action|unknown", null));
            Assert.Contains("unknown", error.Message);
            Assert.Contains("window.external.notify", actions.GetJavascriptForInjection());
        }

        [Fact]
        public void InsertJsonDataGoesIntoThePage()
        {
            // The page div is found despite "Page" in capitals; the data element goes first in it,
            // with the type as id and the JSON as text, so "<b>" is not parsed.
            var html = HtmlComposer.InsertJsonData("<html><body><div data-role='Page'><p>x</p></div></body></html>", "{\"a\":\"<b>\"}", "tour.v1");
            var page = XDocument.Parse(html).Root.Element("body").Element("div");
            var data = page.Elements().First();
            Assert.Equal("tour.v1", data.Attribute("id").Value);
            Assert.Equal("{\"a\":\"<b>\"}", data.Value);

            // With two pages, only the first receives the data.
            html = HtmlComposer.InsertJsonData("<html><body><div data-role='page' id='p1'/><div data-role='page' id='p2'/></body></html>", "{}", "t");
            Assert.Equal("t", XDocument.Parse(html).Root.Element("body").Element("div").Elements().First().Attribute("id").Value);

            // Without a page div, the data goes first in the body.
            html = HtmlComposer.InsertJsonData("<html><body><p>x</p></body></html>", "{}", "t");
            Assert.Equal("t", XDocument.Parse(html).Root.Element("body").Elements().First().Attribute("id").Value);
        }

        [Fact]
        public void VersionInfoReadsThreeNumbers()
        {
            // A fourth number is kept for ToString but not exposed; fewer than three numbers
            // throw.
            var version = new VersionInfo("2.4.17.9");
            Assert.Equal((2, 4, 17), (version.MajorVersion, version.MinorVersion, version.Build));
            Assert.Equal("2.4.17.9", version.ToString());
            Assert.Equal("1.0.3", new VersionInfo(1, 0, 3).Version);
            Assert.Throws<IndexOutOfRangeException>(() => new VersionInfo("2.4"));
        }
    }
}
