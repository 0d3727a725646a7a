// Android host stand-in: the launcher doing Android's part for the app (device facts, App, the MainLauncher activity, typed commands).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.App;
using Android.Runtime;
using Android.Widget;

namespace AndroidHost
{
    public static class Launcher
    {
        public static Wellanor.Mobile.Droid.App App { get; private set; }

        public static int Main(string[] args)
        {
            Console.WriteLine(Start(args));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    string screen = Command(line);
                    if (screen == null) break;
                    Console.WriteLine(screen);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[error] " + e.GetBaseException().Message);
                }
            }
            return 0;
        }

        public static string Start(params string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--data": Host.DataDirectory = Path.GetFullPath(value); break;
                    case "--manufacturer": Host.Manufacturer = value; break;
                    case "--sdk": Host.SdkLevel = int.Parse(value); break;
                    case "--android-id": Host.AndroidId = value; break;
                    case "--network": Host.Network = value; break;
                    case "--deny": Host.DeniedPermissions.Add("android.permission." + value.ToUpperInvariant()); break;
                    case "--contact":
                        var c = value.Split('=');
                        Host.Contacts.Add(new Contact { Name = c[0], Number = c[1] });
                        break;
                    case "--app":
                        var a = value.Split(':');
                        var app = new InstalledApp { Package = a[0], Label = a[0] };
                        app.Actions.Add("android.intent.action.MAIN");
                        if (a.Length > 1) app.Actions.AddRange(a[1].Split(','));
                        Host.Apps.Add(app);
                        break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            Host.PersonalFolder();
            Host.StartUiThread();
            Host.Run(() =>
            {
                // Android builds the Application itself with a real JNI handle and calls OnCreate
                // before any activity starts. Here the handle is zero, and the launcher makes both
                // calls on the UI thread.
                App = new Wellanor.Mobile.Droid.App(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                if (App.IsRestartedAfterCrash) Host.Print("crash", "restarted after a crash");
            });
            Host.MainLauncher(typeof(Wellanor.Mobile.Droid.App).Assembly);
            return Host.Screen();
        }

        public static string Command(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Host.Screen();
            string rest = line.Trim().Substring(parts[0].Length).Trim();
            switch (parts[0])
            {
                case "type":
                    Host.Run(() => View<TextView>(parts[1]).Text = parts.Length > 2 ? parts[2] : "");
                    break;
                case "click":
                    Host.Run(() => View<Android.Views.View>(parts[1]).PerformClick());
                    break;
                case "press":
                    Host.Run(() => ((AlertDialog)Host.TopDialog ?? throw new InvalidOperationException("no dialog")).Press(rest));
                    break;
                case "notify":
                    ((Wellanor.Mobile.Droid.Activities.BrowserActivity)Host.Top).View.CallInterface("Xamarin", "Notify", rest);
                    break;
                case "camera":
                    if (!ZXing.Mobile.MobileBarcodeScanner.ShowImage(Path.GetFullPath(rest))) throw new InvalidOperationException("the camera scanner is not open or reads no code in " + rest);
                    break;
                case "answer":
                    Answer(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "network":
                    Host.Network = rest;
                    break;
                case "gps":
                    Android.Locations.LocationManager.Fix(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture), 0);
                    break;
                case "scan":
                    if (Honeywell.AIDC.CrossPlatform.BarcodeReader.Scan(parts[1], parts.Length > 2 ? parts[2] : "") == 0) throw new InvalidOperationException("no hardware scanner (--manufacturer Honeywell)");
                    break;
                case "broadcast":
                    if (Host.Broadcast(new Android.Content.Intent(parts[1], parts.Length > 2 ? Android.Net.Uri.Parse(parts[2]) : null)) == 0) throw new ArgumentException("no receiver for " + parts[1]);
                    break;
                case "back":
                    Host.Back();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                case "screen":
                    break;
                case "quit":
                    return null;
                default:
                    throw new ArgumentException("commands: type ID TEXT | click ID | press BUTTON | notify COMMAND | scan FORMAT TEXT | broadcast ACTION [DATA] | camera FILE | answer ok|cancel [KEY=VALUE ...] | network wifi|mobile|none | gps LAT LON | back | wait SECONDS | screen | quit");
            }
            Host.Settle();
            return Host.Screen();
        }

        /// <summary>
        /// Answers the outside app waiting for a result: extras as strings (a word without "=" goes
        /// on with the value before it); image=FILE is the photo, written to the intent's output
        /// Uri, or without one handed back as the "data" extra.
        /// </summary>
        static void Answer(string[] words)
        {
            var pending = Host.Pending ?? throw new InvalidOperationException("no outside app is waiting for an answer");
            var result = words.FirstOrDefault() == "ok" ? Result.Ok : words.FirstOrDefault() == "cancel" ? Result.Canceled : throw new ArgumentException("answer ok|cancel [KEY=VALUE ...]");
            var extras = new System.Collections.Generic.List<string[]>();
            foreach (var word in words.Skip(1))
            {
                int eq = word.IndexOf('=');
                if (eq > 0) extras.Add(new[] { word.Substring(0, eq), word.Substring(eq + 1) });
                else if (extras.Count > 0) extras[^1][1] += " " + word;
            }
            var data = result == Result.Ok || extras.Count > 0 ? new Android.Content.Intent() : null;
            foreach (var extra in extras)
            {
                if (extra[0] != "image") data.PutExtra(extra[0], extra[1]);
                else if (pending.Intent.Extras?.Get(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output) File.Copy(extra[1], output.Path, true);
                else data.PutExtra("data", File.ReadAllBytes(extra[1]));
            }
            Host.Deliver(result, data);
        }

        static T View<T>(string id) where T : Android.Views.View
        {
            return Host.Top?.ContentView?.Find(id) as T ?? throw new ArgumentException("no view " + id);
        }
    }
}
