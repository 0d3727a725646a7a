using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android;
using Android.Webkit;
using AndroidHost;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Config;
using Xunit;
using static WellanorMobile.Tests.PhoneFixture;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// Login, pages, update and the rest of the app's life, through the launcher against the
    /// server replacement.
    /// </summary>
    [Collection("phone")]
    public class PhoneLoginTests
    {
        readonly PhoneFixture phone;
        public PhoneLoginTests(PhoneFixture phone) { this.phone = phone; }


        /// <summary>
        /// Presses back once for each open dialog until none is on top, so each test starts with no
        /// dialog over its screen.
        /// </summary>
        static void CloseDialogs()
        {
            while (Host.TopDialog != null) Launcher.Command("back");
        }

        /// <summary>
        /// Types the same fields as PhoneFixture.Login but returns right after the click without
        /// waiting for the browser, so the caller can watch dialogs that come up before or instead
        /// of it. The password argument replaces only the login password, not the identification
        /// password.
        /// </summary>
        static void Enter(LoginData login, string password = null)
        {
            Launcher.Command("type txvLoginServer " + login.Server);
            Launcher.Command("type txvLoginName " + login.Username);
            Launcher.Command("type txvLoginNameHash " + (password ?? login.Password));
            Launcher.Command("type txvLoginID " + login.Identification);
            Launcher.Command("type txvLoginIDPass " + login.IdentificationPassword);
            Launcher.Command("click btnLogin");
        }

        static string Goto(string page)
        {
            Launcher.Command("notify #action|goto#redirecturl|" + page);
            Host.WaitFor(() => Browser.View.Url == "http://mobility/" + page);
            Host.Settle();
            return Browser.View.Html;
        }

        [Fact]
        public void PagesAreServedFromTheStoredPackage()
        {
            var login = phone.Server.AddDriver();
            using (var zip = new MemoryStream())
            {
                // ZipArchive needs the bytes in a seekable stream for Update mode. leaveOpen is
                // true so the stream can still be read after the archive is disposed, which is
                // when it writes the changes.
                zip.Write(ServerFixture.ConfigPackage());
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Update, true))
                {
                    var config = archive.GetEntry("config.xml");
                    string xml;
                    using (var reader = new StreamReader(config.Open())) xml = reader.ReadToEnd();
                    // Deleting before re-adding keeps a single config.xml entry, because
                    // CreateEntry would otherwise add a second one with the same name.
                    config.Delete();
                    void Add(string name, string text) { using (var writer = new StreamWriter(archive.CreateEntry(name).Open())) writer.Write(text); }
                    // The extra "tour" message type points at tour.html, which the package never
                    // gets (only tours.html is added), so the page check at the end expects the
                    // error page.
                    Add("config.xml", xml.Replace("<backgroundworker>", "<message><messagetype>tour</messagetype><owner>office</owner><queue>data</queue><html><file>tour.html</file></html></message><backgroundworker>"));
                    Add("tours.html", "<html><head><title>Tourliste</title><link rel=\"stylesheet\" href=\"css/mob.css\" /></head><body></body></html>");
                    Add("css/mob.css", "h1 { color: green; }");
                }
                phone.Server.Admin.InsertOrUpdateUserConfig(phone.Server.Token, login.Username, zip.ToArray());
            }
            var order = new MessageType { Name = "order", Owner = new User { Name = login.Username } };
            // The office sends one order before the login, so the start page already carries it at
            // load.
            phone.Server.Transfer(phone.Server.Office).Send(new[] { new Message(order, phone.Server.Office) { Data = "<order><text>Container abholen</text><status>open</status></order>" } });
            try
            {
                int mark = Mark();
                phone.Login(login);
                CloseDialogs();
                // The message data reaches the page as JSON in a hidden element, with the quotes
                // HTML-escaped.
                Assert.Contains("id='order' style='display:none'>{&quot;order&quot;:{&quot;text&quot;:&quot;Container abholen&quot;,&quot;status&quot;:&quot;open&quot;", Browser.View.Html);
                string log = Since(mark);
                // The bridge script must be logged no earlier than the start page.
                Assert.InRange(log.IndexOf("[js] window.external"), log.IndexOf("[page] Auftrag (http://mobility/start.html)"), int.MaxValue);
                Assert.Contains(Browser.View.Scripts, s => s.Contains("window.external") && s.Contains("mob.notify = function"));

                Assert.Contains($"<div id=\"appUser\">{login.Username} truck</div>", Goto("info.html"));
                Launcher.Command("back");
                Assert.True(Host.WaitFor(() => Browser.View.Url == "http://mobility/start.html"));

                Goto("tours.html");
                Assert.Equal("Tourliste", Browser.View.Title);
                Assert.Contains("http://mobility/css/mob.css", Browser.View.Loaded);
                using (var css = new StreamReader(Browser.ViewClient.ShouldInterceptRequest(Browser.View, new WebResourceRequest("http://mobility/css/mob.css")).Data))
                    Assert.Equal("h1 { color: green; }", css.ReadToEnd());
                // Going back from tours.html must restore the previous page without logging a new
                // load.
                mark = Mark();
                Launcher.Command("back");
                Assert.DoesNotContain("[load]", Since(mark));

                Assert.Contains("<h1>Leider ist ein Fehler aufgetreten.</h1>", Goto("tour.html"));
            }
            finally
            {
                phone.Logout();
            }
        }

        [Fact]
        public void UpdateIsDownloadedAndOfferedButADowngradeNeedsTheUpdateApp()
        {
            // A fixed seed gives the same 4096 bytes on every run, and random content makes a
            // partial or wrong download show up in the byte comparison.
            var apk = new byte[4096];
            new Random(5).NextBytes(apk);
            var asked = new System.Threading.ManualResetEventSlim();
            var go = new System.Threading.ManualResetEventSlim();
            bool kept = false;
            // Port 0 lets the system pick a free loopback port. The probe stops at once so
            // HttpListener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            using (var files = new HttpListener())
            {
                files.Prefixes.Add(url);
                files.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var request = await files.GetContextAsync();
                        asked.Set();
                        // The response is held until the test sets go, for at most 5 s. If Enter
                        // only returned once the download had finished, go would be set too late,
                        // and kept records that.
                        kept |= !go.Wait(5000);
                        request.Response.OutputStream.Write(apk);
                        request.Response.Close();
                    }
                });
                // 1.1.0 is above the app's 1.0.0, so the update is offered.
                using (var server = ServerFixture.With("--update-url", url + "wellanor-1.1.0.apk", "--update-version", "1.1.0"))
                {
                    int mark = Mark();
                    Enter(server.AddDriver());
                    Assert.True(asked.Wait(15000));
                    go.Set();
                    Assert.True(Host.WaitFor(() => Host.Top is ShowNote && Host.TopDialog != null));
                    Assert.False(kept, "the login screen did not answer while the update downloaded");
                    Assert.Contains("[dialog] progress: => wellanor-1.1.0.apk...", Since(mark));
                    // The download is saved under this fixed name whatever the file in the URL is
                    // called.
                    string file = Path.Combine(Host.DataDirectory, "sdcard", "Download", "mobilityUpdate.apk");
                    Assert.Equal(apk, File.ReadAllBytes(file));
                    Assert.Contains("[dialog] Update: Es ist eine neue Version verfügbar. [Installieren]", Launcher.Command("screen"));
                    Launcher.Command("press Installieren");
                    Assert.Contains($"[intent] android.intent.action.VIEW data=file://{file} type=application/vnd.android.package-archive", Since(mark));
                    Launcher.App.Mobility.ProcessAction("#action|cleanup#func|logout", null).Wait();
                    Assert.True(Host.WaitFor(() => Host.Top is LoginActivity));
                }
                // 0.9.0 is below 1.0.0, so the app refuses the update and points to the Downgrade
                // app instead.
                using (var server = ServerFixture.With("--update-url", url + "wellanor-0.9.0.apk", "--update-version", "0.9.0"))
                {
                    Enter(server.AddDriver());
                    Assert.True(Host.WaitFor(() => Host.Screen().Contains("[dialog] Leider ist ein Fehler aufgetreten.: Bitte installieren Sie die 'Downgrade'-App")));
                    // After the logout, OK must close the dialog with none following, and the
                    // login screen stays on top.
                    Launcher.App.Mobility.Logout().Wait();
                    Assert.DoesNotContain("[dialog]", Launcher.Command("press OK"));
                    Assert.IsType<LoginActivity>(Host.Top);
                }
            }
        }

        [Fact]
        public void BackgroundLocationIsAskedForOnItsOwnFromApi29On()
        {
            // The SDK level and the denied list belong to the shared phone, so the finally block
            // restores both for the tests that follow.
            int sdk = Host.SdkLevel;
            Host.DeniedPermissions.Add(Manifest.Permission.AccessBackgroundLocation);
            Host.DeniedPermissions.Add(Manifest.Permission.Camera);
            try
            {
                // At the default SDK level the camera is still asked for (and denied), but
                // background location is not asked for at all.
                int mark = Mark();
                phone.Login(phone.Server.AddDriver());
                phone.Logout();
                Assert.Contains("[permission] CAMERA denied", Since(mark));
                Assert.DoesNotContain("BACKGROUND", Since(mark));

                // From level 29 on, background location is asked for as a request of its own. The
                // camera is allowed here so only that denial shows.
                Host.SdkLevel = 29;
                Host.DeniedPermissions.Remove(Manifest.Permission.Camera);
                mark = Mark();
                phone.Login(phone.Server.AddDriver());
                Assert.Contains("[permission] ACCESS_BACKGROUND_LOCATION denied", Since(mark));
            }
            finally
            {
                Host.SdkLevel = sdk;
                Host.DeniedPermissions.Remove(Manifest.Permission.AccessBackgroundLocation);
                Host.DeniedPermissions.Remove(Manifest.Permission.Camera);
                // Logs out only if the second login reached the browser, so the shared phone goes
                // back to the login screen.
                if (Host.Top is BrowserActivity) phone.Logout();
            }
        }

        [Fact]
        public void ReceiversRestartTheLoginOnItsOwnPackageAndToastTheDeviceAdmin()
        {
            int mark = Mark();
            // A replaced package that is not the app's own must start no activity.
            Launcher.Command("broadcast android.intent.action.PACKAGE_REPLACED package:other.app");
            Assert.DoesNotContain("[activity]", Since(mark));
            Launcher.Command("broadcast android.intent.action.PACKAGE_REPLACED package:Wellanor.Mobile.Android");
            Launcher.Command("broadcast android.app.action.DEVICE_ADMIN_ENABLED");
            Assert.Contains("[activity] LoginActivity", Since(mark));
            Assert.Contains("[toast] DeviceAdmin enabled", Since(mark));
            // Host.Activities is locked when read. The restart must leave exactly one activity,
            // not a second login screen stacked on the first.
            lock (Host.Activities) Assert.Single(Host.Activities);
        }

        [Fact]
        public void HoneywellScanOfTheQrCodeLogsInAndOtherCodesAreRefused()
        {
            var login = phone.Server.AddDriver();
            // The admin renders the QR code as a PNG. Its decoded text is what a scan delivers,
            // and logsIn decides whether the scan also logs in.
            string Code(bool logsIn) => ServerFixture.DecodeQr(phone.Server.Admin.CreateQrCode(phone.Server.Token, login.Server, login.Username, false, "truck", false, logsIn));
            using (var child = new ChildPhone())
            {
                // Code128, DataMatrix and a QR with cut-off JSON must each be refused. The code
                // without logsIn only fills in the login fields.
                child.Send("scan Code128 12345", "scan DATAMATRIX 0815", "scan QR {\"Server\":", "scan QR " + Code(false), "screen");
                Assert.True(child.WaitFor(o => o.Contains($"txvLoginName: {login.Username}\n") && o.Contains("txvLoginID: truck\n")));
                // Three refusal toasts split the output into 4 parts.
                Assert.Equal(4, child.Output.Split("[toast] Ungültiger oder fehlerhafter QR Anmeldecode").Length);
                // No progress dialog, so the code without logsIn did not start a login.
                Assert.DoesNotContain("[dialog] progress", child.Output);
                child.Send("scan QR " + Code(true));
                Assert.True(child.WaitFor(o => o.Contains("[page] Auftrag (http://mobility/start.html)")));
                child.Send("screen");
                Assert.True(child.WaitFor(o => o.Contains($"info_login: {login.Username}/truck")));
            }
        }

        [Fact]
        public void CrashIsLoggedAndReadBackOnTheNextStart()
        {
            using (var child = new ChildPhone())
            {
                // This scan ends the child's process, which is why it runs in a ChildPhone. The
                // run must end with exit code 2.
                child.Send("scan QR null");
                Assert.Equal(2, child.Exit());
                Assert.DoesNotContain("restarted after a crash", child.Output);
                Assert.Contains("[crash] Object reference not set", child.Output);
                // Reusing the same data directory is what lets the next start find the crash
                // record.
                using (var next = new ChildPhone(child.Data))
                    Assert.True(next.WaitFor(o => o.Contains("[crash] restarted after a crash")));
            }
        }

        [Fact]
        public void OfflineLoginFromTheCacheWhenTheServerIsDown()
        {
            LoginData login;
            // The server lives only inside this block. After it the stored URL has no listener, so
            // the later logins have to use the cache from this successful one.
            using (var server = ServerFixture.With())
            {
                login = server.AddDriver();
                phone.Login(login);
                phone.Logout();
            }
            try
            {
                Enter(login, "wrong");
                Assert.True(Host.WaitFor(() => Host.TopDialog != null));
                Assert.Contains("Die Offline-Anmeldung ist ungültig", Launcher.Command("screen"));
                Launcher.Command("press OK");
                Launcher.Command("type txvLoginNameHash wrong");
                Launcher.Command("type txvLoginIDPass " + login.IdentificationPassword);
                // Both clicks run in one UI call. Each is handled, so two dialogs stack and the
                // screen shows the message twice: 3 parts after the split.
                Host.Run(() => { var button = Host.Top.ContentView.Find("btnLogin"); button.PerformClick(); button.PerformClick(); });
                Assert.True(Host.WaitFor(() => Host.Screen().Split("Offline-Anmeldung ist ungültig").Length == 3));
                // Two OK presses, one for each stacked dialog, must leave no dialog.
                Launcher.Command("press OK");
                Assert.DoesNotContain("[dialog]", Launcher.Command("press OK"));

                string screen = phone.Login(login);
                // With the server gone, the server description can only come from the cache.
                Assert.Contains("info_server: Testserver 1.0.0", screen);

                string during = null;
                // Records the screen while the operation runs, which the command's returned screen
                // (taken afterwards) cannot show.
                EventHandler started = (s, e) => during = Host.Screen();
                Launcher.App.Mobility.OperationStarted += started;
                try { screen = Launcher.Command("notify #action|data#func|sendandreceive"); }
                finally { Launcher.App.Mobility.OperationStarted -= started; }
                Assert.Contains("operationProgress: (working)", during);
                Assert.DoesNotContain("(working)", screen);
                // Red here, where the online login shows green.
                Assert.Contains("info_noofmessages: 0 (red)", screen);
            }
            finally
            {
                // Dialogs are closed both before and after the logout, so the next test on the
                // shared phone starts at a plain login screen.
                CloseDialogs();
                phone.Logout();
                CloseDialogs();
            }
        }
    }

    /// <summary>
    /// The launcher in a child process on a Honeywell phone, for what may end the app's process.
    /// </summary>
    sealed class ChildPhone : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public ChildPhone(string data = null)
        {
            // A fresh temporary data directory unless one is given. Passing an earlier child's
            // Data restarts over that child's storage.
            Data = data ?? Path.Combine(Path.GetTempPath(), "wellanor-child-" + Guid.NewGuid().ToString("N"));
            // Falls back to "dotnet" on the PATH when DOTNET_HOST_PATH is unset.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            // ArgumentList quotes each argument, so a data path with spaces stays one argument.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data", Data, "--manufacturer", "Honeywell" })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            // Lines arrive on a reader thread, hence the lock, which Output shares.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        public string Data { get; }
        public string Output { get { lock (output) return output.ToString(); } }
        public void Send(params string[] commands) { foreach (var c in commands) process.StandardInput.WriteLine(c); }
        public bool WaitFor(Func<string, bool> condition) => Host.WaitFor(() => condition(Output), 30000);

        public int Exit()
        {
            // The parameterless WaitForExit also waits until the redirected output is fully read.
            // If the process is still running after 30 s, ExitCode throws.
            if (process.WaitForExit(30000)) process.WaitForExit();
            return process.ExitCode;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // Asks the child to quit, and kills it only if it has not exited within 10 s.
                Send("quit");
                if (!process.WaitForExit(10000)) process.Kill();
            }
            process.Dispose();
        }
    }
}
