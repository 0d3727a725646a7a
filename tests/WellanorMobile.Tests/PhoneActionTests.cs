using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using AndroidHost;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Model;
using Unity;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Storage;
using Xunit;
using static WellanorMobile.Tests.PhoneFixture;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// The script bridge's actions and the background tasks, run through the launcher against the
    /// server replacement.
    /// </summary>
    [Collection("phone")]
    public class PhoneActionTests
    {
        /// <summary>
        /// Tests in the "phone" collection share one PhoneFixture and, under xUnit, do not run in
        /// parallel, so each must leave the host logged out and online.
        /// </summary>
        readonly PhoneFixture phone;
        public PhoneActionTests(PhoneFixture phone) { this.phone = phone; }

        static string Notify(string command) => Launcher.Command("notify " + command);


        /// <summary>
        /// Fails the test if the text does not appear in the output printed since the mark.
        /// </summary>
        static void Printed(int mark, string text) => Assert.True(Host.WaitFor(() => Since(mark).Contains(text)), "not printed: " + text);

        static void Shows(string text) => Assert.True(Host.WaitFor(() => Host.Screen().Contains(text)), "not shown: " + text);

        /// <summary>
        /// Backs out of every open dialog so a leftover notice is not read by a later check.
        /// </summary>
        static void CloseDialogs()
        {
            while (Host.TopDialog != null) Host.Back();
        }

        static string Page(string command, string url)
        {
            // The mark is taken before the command, so only the page load it causes counts.
            int mark = Mark();
            Notify(command);
            Host.WaitFor(() => Since(mark).Contains($"[page] {Browser.View.Title} (http://mobility/{url})"));
            return Browser.View.Html;
        }

        /// <summary>
        /// A driver whose configuration runs every background task each second, without the lines
        /// that hold dropLine.
        /// </summary>
        LoginData FastDriver(string dropLine = null)
        {
            var login = phone.Server.AddDriver();
            using (var zip = new MemoryStream())
            {
                // Update mode with leaveOpen true: the archive writes its directory into the
                // stream on dispose, and zip.ToArray afterwards sees the full package.
                zip.Write(ServerFixture.ConfigPackage());
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Update, true))
                {
                    var entry = archive.GetEntry("config.xml");
                    string xml;
                    using (var reader = new StreamReader(entry.Open())) xml = reader.ReadToEnd();
                    // The entry is deleted and created anew to hold the edited text; every
                    // interval becomes 1 second and lines holding dropLine are left out.
                    entry.Delete();
                    using (var writer = new StreamWriter(archive.CreateEntry("config.xml").Open()))
                        writer.Write(string.Join("\n", Regex.Replace(xml, "<interval>\\d+</interval>", "<interval>1</interval>").Split('\n').Where(l => dropLine == null || !l.Contains(dropLine))));
                }
                // The edited package is stored for this driver only.
                phone.Server.Admin.InsertOrUpdateUserConfig(phone.Server.Token, login.Username, zip.ToArray());
            }
            return login;
        }

        void SendDriver(string user, string type, string data)
        {
            var driver = new User { Name = user };
            // The type's owner names the receiving driver; the office is the sender.
            phone.Server.Transfer(phone.Server.Office).Send(new[] { new Message(new MessageType { Name = type, Owner = driver }, phone.Server.Office) { Data = data } });
        }

        /// <summary>
        /// The office sends the driver an order that the page fetches; the notices are closed.
        /// </summary>
        string ReceiveOrder(string user, string status)
        {
            SendDriver(user, "order", $"<order><text>Tour 12</text><status>{status}</status></order>");
            int mark = Mark();
            Notify("#action|data#func|receive");
            // The beep follows the dialog, so it marks the end of the receipt's output.
            Host.WaitFor(() => Since(mark).Contains("[sound] beep"));
            CloseDialogs();
            return Since(mark);
        }

        [Fact]
        public void DataActions()
        {
            var login = phone.Server.AddDriver();
            phone.Login(login);
            string user = login.Username;
            try
            {
                CloseDialogs();
                Assert.Contains("[js] SetMessageReceived()\n[dialog] Hinweis: Neue Daten erhalten [Startseite]", ReceiveOrder(user, "offen"));

                var config = Launcher.App.Mobility.Configuration;
                string name = config.Name;
                // Under this configuration name a receipt rings in a loop instead; a second
                // receipt stops and restarts the ring. The name is restored because the
                // configuration outlives this block.
                config.Name = "Hofliste";
                try
                {
                    int rung = Mark();
                    foreach (var status in new[] { "neu", "offen" })
                    {
                        SendDriver(user, "order", $"<order><text>Tour 12</text><status>{status}</status></order>");
                        Notify("#action|data#func|receive");
                        Printed(rung, "[sound] ring (looping)");
                    }
                    Printed(rung, "[sound] ring stopped\n[sound] ring (looping)");
                }
                finally
                {
                    config.Name = name;
                    CloseDialogs();
                }

                // Offline, the submit stays queued, and sendandreceive keeps it there.
                Host.Network = "none";
                int mark = Mark();
                // "%2F" decodes to '/', giving the field name "formorder~/order/status".
                Notify("#action|data#func|submit#formorder~%2Forder%2Fstatus|erledigt#redirecturl|alert('gespeichert')");
                Shows("info_noofmessages: 1");
                Printed(mark, "[js] alert('gespeichert')");
                Assert.Contains("&quot;status&quot;:&quot;erledigt&quot;", Page("#action|goto#func|startpage", "/start.html"));
                Notify("#action|data#func|sendandreceive");
                Shows("info_noofmessages: 1");

                Host.Network = "wifi";
                // Counted before sending, so the device log upload shows as exactly one more line.
                int logs = phone.Server.Server.Logs.Count(l => l.StartsWith(user + " (Device)"));
                Notify("#action|data#func|sendandreceive");
                Shows("info_noofmessages: 0");
                var change = Assert.Single(phone.Server.Transfer(phone.Server.Office).ReceiveChanges().ChangeMessages, c => c.Owner.Name == user);
                Assert.Contains("<value>erledigt</value>", change.Data);
                Assert.True(Host.WaitFor(() => phone.Server.Server.Logs.Count(l => l.StartsWith(user + " (Device)")) == logs + 1));

                mark = Mark();
                foreach (var command in new[] { "deviceId#scope|info", "deviceId#scope|tourlist", "memoryUsage", "resolution", "manualBc#barcode|4711",
                    "disableBackBtn#disabled|yes", "savelogdata#type|Device#logfile|x", "checkifnfc", "phoneId", "trafficstats" })
                    Browser.View.CallInterface("Xamarin", "Notify", "#action|data#func|" + command);
                Printed(mark, "[js] document.getElementById('deviceId').textContent = 'Geräte-ID: 0123456789abcdef';");
                Printed(mark, "[js] var changes=tourdata.createToursChange('deviceid', '0123456789abcdef');mob.data.submit(changes);");
                Printed(mark, "[js] document.getElementById('resolution').innerHTML = 'Höhe: 1280 Breite: 720';");
                Printed(mark, "[sound] beep\n[js] BarcodeReceived('4711');");
                // Settle lets the memory report print before the whole output is matched.
                Host.Settle();
                Assert.Matches(@"\[js\] document.getElementById\('memoryUsage'\).innerHTML = 'RAM-Auslastung \d+ von \d+';", Since(mark));
                Assert.DoesNotContain("[dialog]", Since(mark));
            }
            finally
            {
                // Restored in finally so the next test in the collection starts online.
                Host.Network = "wifi";
                phone.Logout();
            }
        }

        [Fact]
        public void GotoConfirmAndCleanup()
        {
            var login = phone.Server.AddDriver();
            phone.Login(login);
            try
            {
                CloseDialogs();
                ReceiveOrder(login.Username, "offen");
                int mark = Mark();
                // Abbruch must run nothing; OK closes the dialog and evaluates the given script.
                Assert.Contains("[dialog] : Fertig? [OK] [Abbruch]", Notify("#action|confirm#question|Fertig?#javascript|alert('nein')"));
                Launcher.Command("press Abbruch");
                Notify("#action|confirm#question|Fertig?#javascript|alert('ja')");
                Assert.DoesNotContain("[dialog]", Launcher.Command("press OK"));
                Assert.DoesNotContain("alert('nein')", Since(mark));
                Assert.Contains("[js] eval(alert('ja'))", Since(mark));

                Host.Network = "none";
                Notify("#action|data#func|submit#formorder~%2Forder%2Fstatus|x");
                Shows("info_noofmessages: 1");
                // Emptying the queue drops the offline submit, so the office gets no change from
                // this user.
                Notify("#action|cleanup#func|emptyqueue");
                Host.Network = "wifi";
                Notify("#action|data#func|sendandreceive");
                Shows("info_noofmessages: 0");
                Assert.DoesNotContain(phone.Server.Transfer(phone.Server.Office).ReceiveChanges().ChangeMessages, c => c.Owner.Name == Launcher.App.Mobility.User.Name);

                Assert.Contains("<title>Protokoll</title>", Page("#action|goto#redirecturl|log.html", "log.html"));
                Notify("#action|goto#func|back");
                Notify("#action|goto#func|lockrotation#orientation|landscape");
                // currentpage moves the view and sets Configuration.CurrentPage.
                Notify("#action|goto#func|currentpage#current|log.html");
                Assert.Equal("http://mobility/log.html", Browser.View.Url);
                Assert.Equal("log.html", Launcher.App.Mobility.Configuration.CurrentPage);
                Assert.Contains("<title>Auftrag</title>", Page("#action|goto#func|startpage", "/start.html"));
                Assert.Contains("Protokoll (http://mobility/log.html)", Launcher.Command("back"));

                var storage = Launcher.App.Container.Resolve<IMobilityStorageProvider>();
                Assert.NotNull(storage.ReadLoginData(phone.Server.Url));
                // clearuser removes the stored login data for this server.
                Notify("#action|cleanup#func|clearuser");
                Assert.Null(storage.ReadLoginData(phone.Server.Url));
            }
            finally
            {
                Host.Network = "wifi";
                phone.Logout();
            }
        }

        [Fact]
        public void LogActionsAndScriptErrors()
        {
            var login = phone.Server.AddDriver();
            phone.Login(login);
            try
            {
                CloseDialogs();
                // Cleared first so only the warning below reaches the log page.
                Notify("#action|log#func|clear");
                Launcher.App.Mobility.Log.Warn("Fahrer meldet Stau");
                Notify("#action|log#func|createdata#context|page");
                Assert.Contains("Fahrer meldet Stau", Page("#action|goto#redirecturl|log.html", "log.html"));
                Notify("#action|log#func|clear");
                Notify("#action|log#func|createdata#context|page");
                Assert.DoesNotContain("Fahrer meldet Stau", Page("#action|goto#redirecturl|log.html", "log.html"));

                Notify("#action|log#func|createinfodata");
                // Page data is HTML-escaped, hence &quot; around each value.
                Assert.Contains($"&quot;user&quot;:&quot;{login.Username}&quot;,&quot;id&quot;:&quot;truck&quot;", Page("#action|goto#redirecturl|info.html", "info.html"));

                Host.Network = "none";
                // Offline, the log data is queued as one message.
                Notify("#action|log#func|savelogdata#type|Device#logfile|<data><log>Tour beendet</log></data>");
                Shows("info_noofmessages: 1");
                Assert.Contains("Tour beendet", Page("#action|goto#redirecturl|log.html", "log.html"));

                Assert.Contains("[dialog] Leider ist ein Fehler aufgetreten.: Absichtlich [OK]", Notify("#action|log#func|throwerror#msg|Absichtlich"));
                Launcher.Command("press OK");
                Assert.Contains("[dialog] Leider ist ein Fehler aufgetreten.: Action name fly not recognized on script notification [OK]", Notify("#action|fly#func|away"));
                Launcher.Command("press OK");
                // The data action without func is rejected; after OK no dialog is left.
                Assert.Contains("[dialog] Leider ist ein Fehler aufgetreten.: Arguments for seclock script notification not valid [OK]", Notify("#action|data"));
                Assert.DoesNotContain("[dialog]", Launcher.Command("press OK"));
            }
            finally
            {
                Host.Network = "wifi";
                phone.Logout();
            }
        }

        [Fact]
        public void BackgroundTasksSendReceiveLocateAndStopOnLogout()
        {
            // FastDriver runs every task each second, so sends, receipts and fixes show up
            // quickly.
            var login = FastDriver();
            string user = login.Username;
            var office = phone.Server.Transfer(phone.Server.Office);
            phone.Login(login);
            try
            {
                int mark = Mark();
                SendDriver(user, "freetext", "Bitte Lager anrufen");
                Assert.True(Host.WaitFor(() => Since(mark).Contains("[dialog] Neue Nachricht: Bitte Lager anrufen [Zurück]")));
                SendDriver(user, "order", "<order><text>Tour 12</text><status>offen</status></order>");
                Assert.True(Host.WaitFor(() => Since(mark).Contains("[js] SetMessageReceived()\n[dialog] Hinweis: Neue Daten erhalten [Startseite]\n[sound] beep")));
                CloseDialogs();

                Android.Locations.LocationManager.Fix(48.137, 11.575, 0);
                Browser.View.CallInterface("Xamarin", "Notify", "#action|data#func|submit#formorder~%2Forder%2Fstatus|erledigt");
                string received = "";
                // Results are gathered over polls, since the location message and the change may
                // come back in different rounds.
                Assert.True(Host.WaitFor(() =>
                {
                    received += string.Concat(office.Receive().Messages.Where(m => m.Owner.Name == user).Select(m => m.Data));
                    received += string.Concat(office.ReceiveChanges().ChangeMessages.Where(m => m.Owner.Name == user).Select(m => m.Data));
                    return received.Contains($"<lat>{48.137}</lat>") && received.Contains("<value>erledigt</value>");
                }));
                Assert.Contains(phone.Server.Server.Logs, l => l.StartsWith(user + " (Device)"));

                // Logging out here: no message may be shown for 2500 ms afterwards, which shows
                // the background tasks have stopped.
                phone.Logout();
                mark = Mark();
                SendDriver(user, "freetext", "Nach der Abmeldung");
                Assert.False(Host.WaitFor(() => Since(mark).Contains("Nach der Abmeldung"), 2500));
            }
            finally
            {
                // Cleared so later tests start without a GPS fix.
                Host.GpsFix = null;
                CloseDialogs();
                // Logs out only while the browser is still on top, which is when the test stopped
                // before its own logout.
                if (Host.Top is BrowserActivity) phone.Logout();
            }
        }

        [Fact]
        public void AFailingBackgroundTaskIsLoggedAndTheAppGoesOn()
        {
            // Without the location message type, LocationTask fails on the missing key; the error
            // must reach the server log while the app runs on.
            var login = FastDriver("<messagetype>wellanor.location.v1.0</messagetype>");
            // The fix is set before login so the task has a position when it first runs.
            Launcher.Command("gps 48.137 11.575");
            phone.Login(login);
            try
            {
                Assert.True(Host.WaitFor(() => phone.Server.Server.Logs.Any(l => l.StartsWith(login.Username + " (Device)")
                    && l.Contains("IntentService: Error running task Wellanor.Mobile.UI.Tasks.LocationTask: The given key 'wellanor.location.v1.0' was not present"))));
            }
            finally
            {
                Host.GpsFix = null;
                CloseDialogs();
                phone.Logout();
            }
        }
    }
}
