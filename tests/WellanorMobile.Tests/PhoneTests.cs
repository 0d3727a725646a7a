using System;
using System.IO;
using Android;
using AndroidHost;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Storage.Sqlite;
using Xunit;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// The app started once per test run through the launcher, over a phone whose storage holds a
    /// last login as an earlier session leaves it.
    /// </summary>
    public class PhoneFixture
    {
        public string StartScreen { get; }
        public ServerFixture Server { get; } = new ServerFixture();

        public PhoneFixture()
        {
            // A fresh data directory per test run, so no storage from an earlier run is read.
            Host.DataDirectory = Path.Combine(Path.GetTempPath(), "wellanor-phone-" + Guid.NewGuid().ToString("N"));
            // Written before the start, so the login screen opens with this last login filled in.
            // Nothing needs to listen on port 5999; it is only the stored value.
            new SqliteStorageProvider(Host.PersonalFolder()).WriteLoginData(
                new LoginData { Server = "http://127.0.0.1:5999", Username = "fahrer1", Identification = "4711", Password = "$V1$x", IdentificationPassword = "$V1$y" });
            // The start screen is kept once here, because later tests change the screen on the
            // shared phone.
            StartScreen = Launcher.Start("--data", Host.DataDirectory);
        }

        /// <summary>
        /// Casts whatever is on top and throws when another activity is there.
        /// </summary>
        public static Wellanor.Mobile.Droid.Activities.BrowserActivity Browser => (Wellanor.Mobile.Droid.Activities.BrowserActivity)Host.Top;

        /// <summary>
        /// Where the printed lines stand now, and what was printed since such a mark.
        /// </summary>
        public static int Mark()
        {
            // Host.Log grows from other threads. Count and reads go under its lock.
            lock (Host.Log) return Host.Log.Count;
        }

        public static string Since(int mark)
        {
            lock (Host.Log) return string.Join("\n", System.Linq.Enumerable.Skip(Host.Log, mark));
        }

        /// <summary>
        /// Types the login into the login screen and clicks Login; returns the screen once the
        /// browser shows its start page.
        /// </summary>
        public string Login(LoginData login)
        {
            Launcher.Command("type txvLoginServer " + login.Server);
            Launcher.Command("type txvLoginName " + login.Username);
            Launcher.Command("type txvLoginNameHash " + login.Password);
            Launcher.Command("type txvLoginID " + login.Identification);
            Launcher.Command("type txvLoginIDPass " + login.IdentificationPassword);
            Launcher.Command("click btnLogin");
            // The wait result is not checked. If the browser never opens, the screen returned is
            // whatever is showing.
            Host.WaitFor(() => Host.Top is Wellanor.Mobile.Droid.Activities.BrowserActivity browser && browser.View?.Url != null);
            Host.Settle();
            return Host.Screen();
        }

        /// <summary>
        /// Logs out through the page's script bridge, back to the login screen.
        /// </summary>
        public string Logout()
        {
            Launcher.Command("notify #action|cleanup#func|logout");
            Host.WaitFor(() => Host.Top is Wellanor.Mobile.Droid.Activities.LoginActivity);
            Host.Settle();
            return Host.Screen();
        }
    }

    /// <summary>
    /// Every test class in the "phone" collection shares one PhoneFixture, and xUnit does not run
    /// tests of one collection in parallel.
    /// </summary>
    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture> { }

    [Collection("phone")]
    public class PhoneTests
    {
        readonly PhoneFixture phone;
        public PhoneTests(PhoneFixture phone) { this.phone = phone; }

        [Fact]
        public void LoginScreenShowsLastLoginAndRefusesAnEmptyPassword()
        {
            Assert.Contains("[screen] LoginActivity", phone.StartScreen);
            Assert.Contains("txvVersion: Version 1.0.0", phone.StartScreen);
            Assert.Contains("txvLoginServer: http://127.0.0.1:5999", phone.StartScreen);
            Assert.Contains("txvLoginName: fahrer1", phone.StartScreen);
            Assert.Contains("txvLoginID: 4711", phone.StartScreen);

            Launcher.Command("type txvLoginName fahrer2");
            // Typing with no text clears the password field, so the click finds it empty.
            Launcher.Command("type txvLoginNameHash");
            string screen = Launcher.Command("click btnLogin");
            Assert.Contains("txvLoginName: fahrer2", screen);
            Assert.Contains("[dialog] Leider ist ein Fehler aufgetreten.: Bitte Benutzer und Passwort eingeben. [OK]", screen);
            Assert.DoesNotContain("[dialog]", Launcher.Command("press OK"));
        }

        [Fact]
        public void LoginOpensTheStartPage()
        {
            int mark = Host.Log.Count;
            var login = phone.Server.AddDriver();
            string screen = phone.Login(login);
            Assert.Contains("[screen] BrowserActivity", screen);
            Assert.Contains("http://mobility/start.html", screen);
            // Carriage returns are removed so the \n-joined block matches whatever line endings
            // the screen text uses.
            Assert.Contains($"info_service: Wellanor Example 1.0.0/1.0.0\n  info_login: {login.Username}/truck\n  info_server: Testserver 1.0.0\n  info_noofmessages: 0 (green)", screen.Replace("\r", ""));
            // The progress steps must follow each other in this order, ending with the switch to
            // the browser.
            lock (Host.Log) Assert.Contains("[dialog] progress: Anmeldung am Server...\n[dialog] progress: Laden der Konfiguration...", string.Join("\n", Host.Log.GetRange(mark, Host.Log.Count - mark)));
            lock (Host.Log) Assert.Contains("[dialog] progress: Prüfe Aktualisierungen...\n[activity] BrowserActivity", string.Join("\n", Host.Log.GetRange(mark, Host.Log.Count - mark)));
            Assert.Contains("[screen] LoginActivity", phone.Logout());
        }
    }
}
