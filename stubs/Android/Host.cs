// Android host stand-in: the device (facts, UI thread, activity stack, dialogs, printed output) the launcher drives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public class InstalledApp
    {
        public string Package;
        public string Label;
        public List<string> Actions = new List<string>();
    }

    public class Contact
    {
        public string Name;
        public string Number;
    }

    public class PendingOutside
    {
        public Activity Requester;
        public int RequestCode;
        public Intent Intent;
    }

    public static class Host
    {
        public static string Manufacturer = "Zebra";
        public static int SdkLevel = 30;
        public static string AndroidId = "0123456789abcdef";
        public static string Network = "wifi";
        public static string MobileType = "lte";
        public static Android.Locations.Location GpsFix;
        public static bool GpsEnabled = true;
        public static List<Contact> Contacts = new List<Contact>();
        public static List<InstalledApp> Apps = new List<InstalledApp>();
        public static HashSet<string> DeniedPermissions = new HashSet<string>();
        public static string AppDirectory = AppContext.BaseDirectory;
        public static Dictionary<string, string> AssetFolders = new Dictionary<string, string> { ["tessdata"] = "/usr/share/tesseract-ocr/5/tessdata" };
        public static string DataDirectory = Path.Combine(Path.GetTempPath(), "android-host");

        public static readonly List<string> Log = new List<string>();
        public static event Action<string> Printed;
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        public static PendingOutside Pending;
        static readonly Stack<PendingOutside> waiting = new Stack<PendingOutside>();
        public static Activity Top { get { lock (Activities) return Activities.LastOrDefault(); } }
        public static Dialog TopDialog { get { lock (Dialogs) return Dialogs.LastOrDefault(); } }

        public static void Print(string kind, string text)
        {
            string line = $"[{kind}] {text}";
            lock (Log)
            {
                Log.Add(line);
                Console.WriteLine(line);
            }
            Printed?.Invoke(line);
        }

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread ui;
        static int busy;
        static DateTime lastWork = DateTime.UtcNow;

        public static bool OnUiThread => Thread.CurrentThread == ui;

        public static void StartUiThread()
        {
            if (ui != null) return;
            ui = new Thread(Loop) { IsBackground = true, Name = "main" };
            ui.Start();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e)
                {
                    Print("crash", e.GetBaseException().Message);
                    Android.Runtime.AndroidEnvironment.Raise(e);
                }
                finally
                {
                    lastWork = DateTime.UtcNow;
                    Interlocked.Decrement(ref busy);
                }
            }
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Host.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        public static void Post(Action action)
        {
            StartUiThread();
            Interlocked.Increment(ref busy);
            queue.Add(action);
        }

        public static void Run(Action action)
        {
            if (OnUiThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
        }

        public static void Settle(int quietMs = 400, int maxMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            while (DateTime.UtcNow < end && (Volatile.Read(ref busy) > 0 || (DateTime.UtcNow - lastWork).TotalMilliseconds < quietMs))
                Thread.Sleep(20);
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        static Type resource;
        public static Type Resource
        {
            get
            {
                return resource ??= Application.Context?.GetType().Assembly.GetTypes()
                    .FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            }
        }

        public static string ResourceName(string kind, int id)
        {
            return Resource?.GetNestedType(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;
        }

        public static int ResourceId(string kind, string name)
        {
            var field = Resource?.GetNestedType(kind)?.GetField(name);
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        static XElement manifest;
        public static XElement Manifest => manifest ??= XElement.Load(Path.Combine(AppDirectory, "Properties", "AndroidManifest.xml"));
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        public static string PackageName => (string)Manifest.Attribute("package");

        public static string Directory(string sub)
        {
            string dir = Path.Combine(DataDirectory, sub);
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }

        public static string PersonalFolder()
        {
            string home = Directory(Path.Combine("data", PackageName));
            System.Environment.SetEnvironmentVariable("HOME", home);
            System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            return Directory(Path.Combine("data", PackageName, "Documents"));
        }

        public static void StartActivity(Context from, Intent intent, int requestCode = -1)
        {
            var type = intent.ComponentType;
            if (type != null && typeof(Service).IsAssignableFrom(type))
            {
                StartService(intent);
                return;
            }
            if (type != null && typeof(Activity).IsAssignableFrom(type))
            {
                Post(() => Launch(type, intent));
                return;
            }
            Print("intent", intent.Describe());
            if (requestCode >= 0 && from is Activity requester)
            {
                lock (waiting) { if (Pending != null) waiting.Push(Pending); Pending = new PendingOutside { Requester = requester, RequestCode = requestCode, Intent = intent }; }
                Post(() => requester.Pause());
            }
        }

        /// <summary>
        /// SingleTop is not treated as reuse here: only SingleTask and SingleInstance bring back a
        /// running instance. Activities above that instance stay on the stack, where Android would
        /// finish them.
        /// </summary>
        static void Launch(Type type, Intent intent)
        {
            var below = Top;
            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode;
            Activity running;
            lock (Activities) running = mode >= Android.Content.PM.LaunchMode.SingleTask ? Activities.LastOrDefault(a => a.GetType() == type) : null;
            if (running != null)
            {
                below.Pause();
                lock (Activities) { Activities.Remove(running); Activities.Add(running); }
                // The new intent replaces Intent directly. Android instead keeps the original
                // intent and passes the new one to OnNewIntent.
                running.Intent = intent;
                Print("activity", type.Name);
                running.Resume();
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            below?.Pause();
            lock (Activities) Activities.Add(activity);
            Print("activity", type.Name);
            activity.Create();
            activity.Resume();
        }

        public static void Finish(Activity activity)
        {
            bool wasTop = Top == activity;
            lock (Activities)
            {
                if (!Activities.Remove(activity)) return;
            }
            if (wasTop) activity.Pause();
            // The finished activity is destroyed before the one below resumes. On Android the one
            // below resumes first, and the finished one is stopped and destroyed afterwards.
            activity.Destroy();
            Print("finish", activity.GetType().Name);
            if (wasTop) Top?.Resume();
        }

        public static void Deliver(Result result, Intent data)
        {
            PendingOutside pending;
            lock (waiting) { pending = Pending; Pending = waiting.Count > 0 ? waiting.Pop() : null; }
            if (pending == null) throw new InvalidOperationException("no outside app is waiting for an answer");
            Run(() =>
            {
                pending.Requester.ActivityResult(pending.RequestCode, result, data);
                if (Top == pending.Requester && Pending == null) pending.Requester.Resume();
            });
        }

        /// <summary>Sends a broadcast to the app's receivers whose intent filter names its action.</summary>
        public static int Broadcast(Intent intent)
        {
            var receivers = Application.Context.GetType().Assembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))).ToList();
            foreach (var type in receivers)
                Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent));
            return receivers.Count;
        }

        public static void StartService(Intent intent)
        {
            Post(() =>
            {
                Service service;
                lock (Services)
                {
                    if (!Services.TryGetValue(intent.ComponentType, out service))
                    {
                        service = (Service)Activator.CreateInstance(intent.ComponentType);
                        Services[intent.ComponentType] = service;
                        service.OnCreate();
                    }
                }
                // The start id is always 1 here. Android gives each start of a running service a
                // new, increasing id.
                service.OnStartCommand(intent, 0, 1);
            });
        }

        public static void Back()
        {
            Run(() =>
            {
                var dialog = TopDialog;
                if (dialog != null)
                {
                    if (dialog.Cancelable) dialog.Dismiss();
                    return;
                }
                Top?.OnBackPressed();
            });
        }

        public static Activity MainLauncher(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Launch(type, new Intent(Intent.ActionMain)));
            Settle();
            return Top;
        }

        public static string Screen()
        {
            var lines = new List<string>();
            Run(() =>
            {
                var top = Top;
                lines.Add($"[screen] {top?.GetType().Name}");
                top?.ContentView?.Describe(lines, "  ");
                lock (Dialogs) foreach (var d in Dialogs) lines.Add("[dialog] " + d.Describe());
            });
            return string.Join(System.Environment.NewLine, lines);
        }
    }
}
