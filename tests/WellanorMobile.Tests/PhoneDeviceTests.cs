using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content;
using AndroidHost;
using Newtonsoft.Json;
using Unity;
using Wellanor.Jedi.Mobile.Droid.NFC;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Droid.Barcodes;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Medias;
using Wellanor.Mobile.UI.SecLock;
using Xunit;
using static WellanorMobile.Tests.PhoneFixture;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// Scanners, codes, locks, speech and the other device requests, through the launcher against
    /// the server replacement.
    /// </summary>
    [Collection("phone")]
    public class PhoneDeviceTests
    {
        readonly PhoneFixture phone;
        public PhoneDeviceTests(PhoneFixture phone) { this.phone = phone; }


        /// <summary>
        /// This waits up to five seconds for the expected text. On failure the message shows what
        /// was printed instead.
        /// </summary>
        static string Notify(string command, string expect)
        {
            int mark = Mark();
            Browser.View.CallInterface("Xamarin", "Notify", command);
            Assert.True(Host.WaitFor(() => Since(mark).Contains(expect), 5000), expect + " not in " + Since(mark));
            return Since(mark);
        }

        /// <summary>
        /// This presses back until no dialog is on top, so a leftover dialog from login or an
        /// earlier step cannot swallow the next command.
        /// </summary>
        static void CloseDialogs()
        {
            while (Host.TopDialog != null) Launcher.Command("back");
        }

        /// <summary>The scanner and lock managers App registers on a Honeywell phone (the fixture's is another make).</summary>
        static void Honeywell()
        {
            var container = Launcher.App.Container;
            // Registration happens once per fixture. Later calls reuse the managers already in the
            // container.
            if (container.IsRegistered<ISecLockManager>()) return;
            string maker = Host.Manufacturer;
            // The make is switched only while registering so the registrar picks the Honeywell
            // scanner, then restored for everything else.
            Host.Manufacturer = "Honeywell";
            try
            {
                DroidBarcodeManagerRegistrar.RegisterDefault(container).Wait();
                container.RegisterInstance<ISecLockManager>(new DroidSecLockManager());
            }
            finally { Host.Manufacturer = maker; }
        }

        void LoggedIn(Action job, params string[] apps)
        {
            foreach (var app in apps)
            {
                // Each spec is "package:action:…"; the main action is always added so the app can
                // also be launched.
                var installed = new InstalledApp { Package = app.Split(':')[0], Label = app.Split(':')[0] };
                installed.Actions.AddRange(new[] { Intent.ActionMain }.Concat(app.Split(':').Skip(1)));
                Host.Apps.Add(installed);
            }
            phone.Login(phone.Server.AddDriver());
            try
            {
                CloseDialogs();
                job();
            }
            finally
            {
                // Matching by prefix removes every app installed from the given specs.
                Host.Apps.RemoveAll(a => apps.Any(p => p.StartsWith(a.Package)));
                CloseDialogs();
                phone.Logout();
            }
        }

        [Fact]
        public void CameraScannerLogsInByTheQrCodeAndReadsEveryCodeTypeTheAppDraws()
        {
            var login = phone.Server.AddDriver();
            string qr = Path.Combine(Host.DataDirectory, "login.png");
            File.WriteAllBytes(qr, phone.Server.Admin.CreateQrCode(phone.Server.Token, login.Server, login.Username, false, login.Identification, false, true));
            // Feeding a picture before the camera scanner is opened must throw rather than be
            // queued.
            Assert.Contains("camera scanner is not open", Assert.Throws<InvalidOperationException>(() => Launcher.Command("camera " + qr)).Message);
            Launcher.Command("click btnLoginCam");
            Launcher.Command("camera " + qr);
            Assert.True(Host.WaitFor(() => Host.Top is BrowserActivity b && b.View?.Url != null));
            Host.Settle();
            try
            {
                CloseDialogs();
                Assert.Contains($"info_login: {login.Username}/truck", Host.Screen());
                Honeywell();
                string drawn = Path.Combine(Host.DataDirectory, "sdcard", "Download", "barcode_temp.jpg");
                foreach (var type in new[] { "QR Code", "Data Matrix", "PDF 417", "CODE 128", "CODE 39", "AZTEC" })
                {
                    // Each code type gets its own text, so a read can be matched to the code just
                    // drawn.
                    Notify($"#action|barcode#func|generateBarcode#codetype|{Uri.EscapeDataString(type)}#input|AB-{type.Length}#size|#smallSize|",
                        "[js] document.getElementById('barcodeImage').src ='data:image/jpeg; base64,/9j/");
                    int mark = Mark();
                    Browser.View.CallInterface("Xamarin", "Notify", "#action|camera#func|scanner");
                    // The generated barcode file is what the camera scanner is shown.
                    Assert.True(Host.WaitFor(() => ZXing.Mobile.MobileBarcodeScanner.ShowImage(drawn)), type);
                    Assert.True(Host.WaitFor(() => Since(mark).Contains($"[sound] beep\n[js] BarcodeReceived('AB-{type.Length}');")), type);
                }
            }
            finally
            {
                phone.Logout();
            }
        }

        [Fact]
        public void HoneywellScansReachThePageOnlyWhileSubscribedAndTheNfcReadersAnswer()
        {
            Honeywell();
            Assert.Equal("Internal", Launcher.App.Container.Resolve<Wellanor.Mobile.UI.Utils.IClientInfo>().GetDevice().BarcodeDevice);
            LoggedIn(() =>
            {
                int mark = Mark();
                // Scans labelled "o…" arrive between the subscribe calls. Only those made after
                // enable or enable2 and before the next disable or cleanup may reach the page.
                foreach (var step in new[] { "off1", "enable", "on1", "disable", "off2", "enable2", "on2", "cleanup", "off3" })
                {
                    if (step.StartsWith("o")) global::Honeywell.AIDC.CrossPlatform.BarcodeReader.Scan("QR", step);
                    else Browser.View.CallInterface("Xamarin", "Notify", "#action|barcode#func|" + step);
                }
                Host.Settle();
                string printed = Since(mark);
                Assert.Equal(new[] { "on1", "on2" }, printed.Split("BarcodeReceived('").Skip(1).Select(s => s.Split('\'')[0]));

                // readNFC is not supported on this device and ends in the error dialog, which must
                // be closed before the next request.
                Assert.Contains("[dialog] Leider ist ein Fehler aufgetreten.: Specified method is not supported. [OK]", Launcher.Command("notify #action|barcode#func|readNFC"));
                Launcher.Command("press OK");

                Launcher.Command("notify #action|barcode#func|readgeneralnfc");
                Assert.Equal("com.wellanor.nfc", Host.Pending.Intent.Package);
                mark = Mark();
                Launcher.Command("answer ok Tag=04A1B2");
                Assert.True(Host.WaitFor(() => Since(mark).Contains("[js] alert('04A1B2')")));
                Launcher.Command("notify #action|barcode#func|readgeneralnfc");
                mark = Mark();
                Launcher.Command("answer cancel");
                // A cancelled NFC read still answers the page, with an empty alert.
                Assert.True(Host.WaitFor(() => Since(mark).Contains("[js] alert('')")));
            }, "com.wellanor.nfc");
        }

        static Intent LockAnswer(string json)
        {
            // The answer is the JSON plus CR LF, base64-encoded and then wrapped in quotes.
            var data = Encoding.UTF8.GetBytes(json).Concat(new byte[] { 13, 10 }).ToArray();
            return new Intent().PutExtra("LockData", "\"" + Convert.ToBase64String(data) + "\"");
        }

        static LargeIntent LockRequest()
        {
            Assert.True(Host.WaitFor(() => Host.Pending != null));
            Assert.Equal("eu.fmtec.nfc", Host.Pending.Intent.Package);
            // The request travels gzip-compressed JSON in the IntentData extra.
            using (var zip = new GZipStream(new MemoryStream((byte[])Host.Pending.Intent.Extras.Get("IntentData")), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip))
                return JsonConvert.DeserializeObject<LargeIntent>(reader.ReadToEnd());
        }

        [Fact]
        public void LockJobsStartTheNfcAppAndItsAnswerGoesToThePageAndTheQueue()
        {
            Honeywell();
            LoggedIn(() =>
            {
                string ok = "{\"SLId\":\"4711\",\"EquipmentNo\":\"EQ-12\",\"BatteryLowDetected\":\"false\",\"Status\":\"Locked\",\"HardwareVersion\":\"2\"}";
                int queued = Launcher.App.Mobility.NoOfMessages;
                string network = Host.Network;
                // Without network the queued messages stay on the phone, so NoOfMessages counts
                // exactly what each lock job added.
                Host.Network = "none";
                try
                {
                    foreach (var (func, command) in new[] { ("submit#equipments|AQI=,AwQ=#order|BQY=", Command.Submit), ("correctSubmission#id|77", Command.CorrectSubmission),
                        ("pickup#force|true#equipments|AQI=", Command.Pickup), ("correctPickup#id|78", Command.CorrectPickup), ("identify", Command.Identify),
                        ("identifyAndroid", Command.Identify), ("register#equipments|AQI=", Command.Register) })
                    {
                        Browser.View.CallInterface("Xamarin", "Notify", $"#action|seclock#func|{func}#general|AQID#actionref|r1");
                        var request = LockRequest();
                        Assert.Equal(command, request.Command);
                        // The general value AQID is sent as the dashed hex of its three bytes.
                        Assert.Equal("01-02-03", request.GeneralLockData);
                        // Identify sends 000 as employee number; every other command sends the
                        // driver.
                        Assert.Equal(command == Command.Identify ? "000" : "truck", request.EmployeeNo);
                        // Only the correct* funcs carry an SL id, taken from their id value; the
                        // rest send 0.
                        Assert.Equal(func.StartsWith("correct") ? (uint)int.Parse(func.Split('|')[1]) : 0u, request.SlId);
                        Assert.Equal(command == Command.Pickup, request.ForcePickup);
                        int mark = Mark();
                        Host.Deliver(Result.Ok, LockAnswer(ok));
                        Assert.True(Host.WaitFor(() => Since(mark).Contains("[js] SecLockReceived('r1','4711','{\\\"Id\\\":\\\"4711\\\"")), func);
                        // The page gets EquipmentNo with the dash removed.
                        Assert.Contains("\\\"Status\\\":\\\"Locked\\\",\\\"EquipmentNo\\\":\\\"EQ12\\\"", Since(mark));
                    }
                    // There are seven lock jobs, each with one queued message.
                    Assert.True(Host.WaitFor(() => Launcher.App.Mobility.NoOfMessages == queued + 7));

                    int mark2 = Mark();
                    Browser.View.CallInterface("Xamarin", "Notify", "#action|seclock#func|identify#actionref|r2");
                    LockRequest();
                    Host.Deliver(Result.Ok, LockAnswer("{\"SLId\":\"9\",\"BatteryLowDetected\":\"true\",\"Exception\":\"Schloss: \\\"{offen}\\\"\",\"Status\":\"x\"}"));
                    Assert.True(Host.WaitFor(() => Host.TopDialog != null));
                    Assert.Contains("[dialog] Warnung: Battriekapazität schwach! [OK]", Host.Screen());
                    // A low battery raises the warning dialog. The exception text reaches the page
                    // with its colon, quotes and braces turned into spaces.
                    Assert.True(Host.WaitFor(() => Since(mark2).Contains("[js] SecLockReceived('Exception','9','Schloss    offen  ')")));
                    Launcher.Command("press OK");

                    int before = Mark();
                    Browser.View.CallInterface("Xamarin", "Notify", "#action|seclock#func|identify#actionref|r3");
                    LockRequest();
                    Launcher.Command("answer cancel Exception=Kein Schloss");
                    Assert.Contains("[toast] Abbruch Kein Schloss", Since(before));
                    Assert.DoesNotContain("SecLockReceived('r3'", Since(before));
                    // Neither the exception answer nor the cancelled one adds to the queue.
                    Assert.Equal(queued + 7, Launcher.App.Mobility.NoOfMessages);
                }
                finally { Host.Network = network; }
                Assert.Contains("[intent] android.intent.action.MAIN package=eu.fmtec.nfc.module", Notify("#action|data#func|test", "eu.fmtec.nfc.module"));
            }, "eu.fmtec.nfc", "eu.fmtec.nfc.module");
        }

        /// <summary>
        /// Answers the current browser's recognizer with the words; the media manager's is cancelled.
        /// Only the current browser listens: one prompt asks to speak.
        /// </summary>
        static void Speak(string words)
        {
            int mark = Mark();
            var browser = Browser;
            browser.View.CallInterface("Xamarin", "Notify", "#action|camera#func|speech");
            // Both the media manager's recognizer and the browser's are started. Only the
            // browser's German prompt must appear once.
            Assert.True(Host.WaitFor(() => Since(mark).Contains("PROMPT=Speak now") && Since(mark).Contains("PROMPT=Bitte sprechen")));
            Host.Settle();
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Since(mark), "PROMPT=Bitte sprechen"));
            while (Host.Pending != null)
            {
                // Only request 10 of the current browser gets the words; every other pending
                // recognizer is cancelled until none remains.
                bool current = Host.Pending.RequestCode == 10 && Host.Pending.Requester == browser;
                Host.Deliver(current ? Result.Ok : Result.Canceled,
                    current ? new Intent().PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new[] { words }) : null);
            }
        }

        [Fact]
        public void SpokenCommandsOpenPagesDialAndFillTheComment()
        {
            phone.Login(phone.Server.AddDriver());
            phone.Logout();
            LoggedIn(() =>
            {
                foreach (var (words, page) in new[] { ("Info", "info.html"), ("protokoll", "log.html"), ("startseite", "start.html") })
                {
                    Speak(words);
                    Assert.True(Host.WaitFor(() => Browser.View.Url == "http://mobility/" + page), words);
                }
                Host.Settle();
                int mark = Mark();
                Speak("support");
                Speak("bemerkung");
                Speak("Ware \"beschädigt\"");
                Speak("was anderes");
                Host.Settle();
                // Recognizer intents are left out of the comparison because every Speak starts
                // them. The quotes in the spoken comment must arrive escaped.
                Assert.Equal("[intent] android.intent.action.DIAL data=tel:0123456789\n[js] $('#popupComments').popup('open');\n[js] $('#startSowanaBtn').click();\n"
                    + "[js] $('#comments').append(\"Ware \\\"beschädigt\\\"\");", string.Join("\n", Since(mark).Split('\n').Where(l => !l.Contains("RECOGNIZE_SPEECH"))));

                // Speech started directly completes its task once the recognizer answers.
                var speech = Launcher.App.Container.Resolve<IMediaManager>().SpeechControl();
                Assert.True(Host.WaitFor(() => Host.Pending != null));
                Host.Deliver(Result.Ok, new Intent().PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new[] { "hallo" }));
                Assert.True(speech.Wait(5000));
            });
        }

        [Fact]
        public void NavigationAndPhoneRequestsStartTheOutsideApps()
        {
            Host.Contacts.Add(new Contact { Name = "Ich", Number = "0170 1" });
            Host.Contacts.Add(new Contact { Name = "Max Muster", Number = "0171 555" });
            try
            {
                LoggedIn(() =>
                {
                    Notify("#action|goto#func|driveto#name|Depot#latitude|48.1#longitude|11.5", "[dialog] Auswahl für Navigation:");
                    Assert.Contains("(0)  com.waze (1)  com.sygic.aura (2)  com.google.android.apps.maps", Host.Screen());
                    int mark = Mark();
                    Launcher.Command("press 1");
                    Launcher.Command("notify #action|goto#func|driveto#name|Depot#latitude|48.1#longitude|11.5");
                    Launcher.Command("press 2");
                    // Sygic gets longitude before latitude; Maps gets latitude first.
                    Assert.Equal("[intent] android.intent.action.VIEW data=com.sygic.aura://coordinate|11.5|48.1|drive package=com.sygic.aura\n"
                        + "[intent] android.intent.action.VIEW data=geo:48.1,11.5?q=48.1,11.5 package=com.google.android.apps.maps",
                        string.Join("\n", Since(mark).Split('\n').Where(l => l.StartsWith("[intent]"))));

                    var culture = CultureInfo.CurrentCulture;
                    // Under a German culture the coordinates must still be written with a dot.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    try { Notify("#action|goto#func|driveto13#latitude|48.1#longitude|11.5", "daddr=48.1,11.5)"); }
                    finally { CultureInfo.CurrentCulture = culture; }
                    Notify("#action|goto#func|drivetowaze#latitude|48.1#longitude|11.5", "(android.intent.action.VIEW data=waze://?ll=48.1,11.5&navigate=yes)");
                    Notify("#action|goto#func|externalapp#name|com.waze", "[intent] android.intent.action.MAIN package=com.waze");

                    Notify("#action|data#func|getContact#contact|Muster", "[js] document.getElementById('phoneNumber').textContent = '0171 555';");
                    // Release true prints acquired and false prints released, as the handler
                    // shows.
                    Notify("#action|data#func|wakelock#release|true", "[wakelock] MyWakeLock acquired");
                    Notify("#action|data#func|wakelock#release|false", "[wakelock] MyWakeLock released");
                    Notify("#action|data#func|tel#tel|0171555", "[intent] android.intent.action.DIAL data=tel:0171555");
                    Notify("#action|data#func|sendMail#driver|d#vehicle|v#subject|Hallo#text|Bis%20gleich#destination|office%40example.org",
                        "[intent] android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=office@example.org android.intent.extra.SUBJECT=Hallo android.intent.extra.TEXT=Bis gleich");

                    byte[] png;
                    using (var bitmap = Android.Graphics.Bitmap.CreateBitmap(3, 2, Android.Graphics.Bitmap.Config.Argb8888))
                    using (var stream = new MemoryStream())
                    {
                        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                        png = stream.ToArray();
                    }
                    string shared = Notify("#action|data#func|saveimage#base64|" + Uri.EscapeDataString("data:image/png;base64," + Convert.ToBase64String(png)) + "#filename|plan#extension|png",
                        "android.intent.extra.TITLE=Share Image");
                    // The shared file path runs from the stream extra up to the next space.
                    string file = shared.Split("android.intent.extra.STREAM=file://")[1].Split(' ')[0];
                    Assert.EndsWith("_plan", file);
                    using (var saved = Android.Graphics.BitmapFactory.DecodeByteArray(File.ReadAllBytes(file), 0, (int)new FileInfo(file).Length))
                        Assert.Equal((3, 2), (saved.Width, saved.Height));
                    Notify("#action|goto#redirecturl|info.html", "[page] Info (http://mobility/info.html)");
                    // The info page shows the first contact's number.
                    Assert.Contains("<div id=\"phoneNumberId\">0170 1</div>", Browser.View.Html);
                }, "com.waze:" + Intent.ActionView, "com.sygic.aura:" + Intent.ActionView, "com.google.android.apps.maps:" + Intent.ActionView);
            }
            finally
            {
                // The contacts are host-wide and shared by the collection, so they are cleared
                // even when the test fails.
                Host.Contacts.Clear();
            }
        }
    }
}
