// Android host stand-in: application, activities, services, dialogs, notifications, contexts, intents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification", ConnectivityService = "connectivity", TelephonyService = "phone",
            PowerService = "power", DevicePolicyService = "device_policy", ActivityService = "activity", InputMethodService = "input_method",
            NfcService = "nfc", DownloadService = "download", LocationService = "location", NetworkStatsService = "netstats";

        static readonly Dictionary<string, object> services = new Dictionary<string, object>();

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Host.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);
        public virtual Java.IO.File CacheDir => new Java.IO.File(Host.Directory("cache"));
        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            return new Java.IO.File(Host.Directory(Path.Combine("sdcard", "Android", "data", PackageName, "files", type ?? "")));
        }

        public virtual object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        NotificationService => new Android.App.NotificationManager(),
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        TelephonyService => new Android.Telephony.TelephonyManager(),
                        PowerService => new PowerManager(),
                        DevicePolicyService => new Android.App.Admin.DevicePolicyManager(),
                        ActivityService => new Android.App.ActivityManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        NfcService => new Android.Nfc.NfcManager(),
                        DownloadService => new Android.App.DownloadManager(),
                        LocationService => new Android.Locations.LocationManager(),
                        NetworkStatsService => new Android.App.Usage.NetworkStatsManager(),
                        _ => null
                    };
                    services[name] = service;
                }
                return service;
            }
        }

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent);
        public virtual ComponentName StartService(Intent intent) { Host.StartService(intent); return new ComponentName(intent.ComponentType); }
        /// <summary>
        /// Unlike Android, the service is not required to call StartForeground soon after, and
        /// nothing fails when it does not.
        /// </summary>
        public virtual ComponentName StartForegroundService(Intent intent) => StartService(intent);
    }

    public class ContextWrapper : Context { }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(System.Type type) { ClassName = type?.FullName; }
        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000, PreviousIsTop = 0x1000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND",
            ActionDial = "android.intent.action.DIAL", ActionDelete = "android.intent.action.DELETE", ActionChooser = "android.intent.action.CHOOSER",
            CategoryLauncher = "android.intent.category.LAUNCHER", ExtraStream = "android.intent.extra.STREAM", ExtraText = "android.intent.extra.TEXT",
            ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT", ExtraIntent = "android.intent.extra.INTENT",
            ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, System.Type type) { ComponentType = type; }

        public System.Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras { get; set; }

        Bundle Bag => Extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Bag.Put(name, value); return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Bag.Put(name, value); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { Bag.Put(name, value); return this; }
        public int GetIntExtra(string name, int defaultValue) => Extras?.Get(name) is int i ? i : defaultValue;
        /// <summary>
        /// Any stored value is turned into text here; Android gives null when the extra is not a
        /// string.
        /// </summary>
        public string GetStringExtra(string name) => Extras?.Get(name)?.ToString();
        /// <summary>
        /// A single string extra comes back as a one-item list; Android gives null for it.
        /// </summary>
        public IList<string> GetStringArrayListExtra(string name) => Extras?.Get(name) is string one ? new List<string> { one } : Extras?.Get(name) as IList<string>;
        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri uri, string type) { Data = uri; Type = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public string Describe()
        {
            string text = Action ?? ComponentType?.Name;
            if (Data != null) text += " data=" + Data;
            if (Type != null) text += " type=" + Type;
            if (Package != null) text += " package=" + Package;
            if (Extras != null)
                foreach (var key in Extras.KeySet())
                {
                    var value = Extras.Get(key);
                    text += $" {key}=" + (value is Intent inner ? "(" + inner.Describe() + ")" : value is byte[] b ? $"<{b.Length} bytes>"
                        : value is System.Collections.IEnumerable e && !(value is string) ? string.Join(",", e.Cast<object>()) : value);
                }
            return text;
        }
    }

    public class IntentSender : Java.Lang.Object { }

    public class ActivityNotFoundException : Exception { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public class ContentValues : Java.Lang.Object
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public void Put(string key, string value) { Values[key] = value; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        public static readonly ContentResolver Instance = new ContentResolver();

        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            values.Values.TryGetValue(Android.Provider.MediaStore.MediaColumns.DisplayName, out var name);
            values.Values.TryGetValue(Android.Provider.MediaStore.MediaColumns.RelativePath, out var folder);
            // The uri argument is ignored and a file uri is returned, where Android's MediaStore
            // gives a content uri.
            string file = Path.Combine(Host.Directory(Path.Combine("sdcard", folder ?? "Pictures")), (name ?? Guid.NewGuid().ToString()).Replace('/', '-').Replace(':', '-'));
            return Android.Net.Uri.FromFile(new Java.IO.File(file));
        }

        public Stream OpenOutputStream(Android.Net.Uri uri) => new FileStream(uri.Path, FileMode.Create);
        public Stream OpenInputStream(Android.Net.Uri uri) => new FileStream(uri.Path, FileMode.Open, FileAccess.Read);

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Projection, selection and sort order are ignored, so every contact comes back in two
            // fixed columns, unlike Android.
            var rows = Host.Contacts.Select(c => new[] { c.Name, c.Number }).ToList();
            return new Android.Database.ListCursor(new[] { "display_name", "data1" }, rows);
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, KeyboardHidden = 0x20, ScreenSize = 0x400, UiMode = 0x200, Keyboard = 0x10 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7,
        ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80, MatchDefaultOnly = 0x10000 }

    public enum PackageInstallMode { FullInstall = 1 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string DataDir { get; set; }
        public int Uid { get; set; } = 10001;
        public string LoadLabel(PackageManager pm) => Label ?? PackageName;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string TaskAffinity { get; set; }
        public string Label { get; set; }
        public string LoadLabel(PackageManager pm) => Label ?? PackageName;
        public Android.Graphics.Drawables.Drawable LoadIcon(PackageManager pm) => new Android.Graphics.Drawables.Drawable();
        public override string ToString() => LoadLabel(null);
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
        public override bool Equals(object obj) => obj is ResolveInfo r && r.ActivityInfo?.PackageName == ActivityInfo?.PackageName;
        public override int GetHashCode() => ActivityInfo?.PackageName?.GetHashCode() ?? 0;
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";
        public static readonly PackageManager Instance = new PackageManager();
        public static readonly HashSet<string> Features = new HashSet<string> { FeatureMicrophone };

        public PackageInstaller PackageInstaller { get; } = new PackageInstaller();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Host.PackageName)
                return new PackageInfo { PackageName = packageName, VersionName = (string)Host.Manifest.Attribute(Host.AndroidNs + "versionName"), ApplicationInfo = GetApplicationInfo(packageName, 0) };
            var app = Host.Apps.FirstOrDefault(a => a.Package == packageName) ?? throw new NameNotFoundException(packageName);
            // Other packages always report version 1.0, not their real version.
            return new PackageInfo { PackageName = packageName, VersionName = "1.0", ApplicationInfo = GetApplicationInfo(packageName, 0) };
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Host.PackageName && Host.Apps.All(a => a.Package != packageName)) throw new NameNotFoundException(packageName);
            var label = packageName == Host.PackageName
                ? (string)Host.Manifest.Element("application")?.Attribute(Host.AndroidNs + "label") : Host.Apps.First(a => a.Package == packageName).Label;
            var name = packageName == Host.PackageName ? (string)Host.Manifest.Element("application")?.Attribute(Host.AndroidNs + "name") : null;
            return new ApplicationInfo { PackageName = packageName, Name = name, Label = label, DataDir = Host.Directory(Path.Combine("data", packageName)), Uid = 10001 + Host.Apps.FindIndex(a => a.Package == packageName) + 1 };
        }

        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags)
        {
            return new[] { Host.PackageName }.Concat(Host.Apps.Select(a => a.Package)).Select(p => GetApplicationInfo(p, 0)).ToList();
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var app = Host.Apps.FirstOrDefault(a => a.Package == packageName);
            return app == null ? null : new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName);
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            // Only action and package are matched; Android also matches categories, data and type.
            return Host.Apps.Where(a => a.Actions.Contains(intent.Action) && (intent.Package == null || intent.Package == a.Package))
                .Select(a => new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = a.Package, TaskAffinity = a.Package, Label = a.Label } }).ToList();
        }

        public bool HasSystemFeature(string feature) => Features.Contains(feature);

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInstaller : Java.Lang.Object
    {
        int next;
        public int CreateSession(SessionParams sessionParams) => ++next;
        public Session OpenSession(int id) => new Session(id);

        public class SessionParams : Java.Lang.Object
        {
            public SessionParams(PackageInstallMode mode) { }
            public string AppPackageName { get; private set; }
            public void SetAppPackageName(string name) { AppPackageName = name; }
        }

        public class Session : Java.Lang.Object
        {
            readonly int id;
            public Session(int id) { this.id = id; }
            public Stream OpenWrite(string name, long offset, long length) => new FileStream(Path.Combine(Host.Directory("install"), name), FileMode.Create);
            public void Fsync(Stream stream) => stream.Flush();
            /// <summary>
            /// Commit only logs; Android installs the package and reports the outcome through the
            /// IntentSender.
            /// </summary>
            public void Commit(IntentSender sender) => Host.Print("install", $"session {id} committed");
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object { }

    public class Resources : Java.Lang.Object
    {
        public static readonly Resources Instance = new Resources();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 720, HeightPixels = 1280 };
    }

    public class AssetManager : Java.Lang.Object
    {
        public static readonly AssetManager Instance = new AssetManager();

        static string Folder(string path)
        {
            string dir = Path.Combine(Host.AppDirectory, "Assets", path);
            return System.IO.Directory.Exists(dir) || !Host.AssetFolders.TryGetValue(path, out var mapped) ? dir : mapped;
        }

        public string[] List(string path) => System.IO.Directory.Exists(Folder(path)) ? System.IO.Directory.GetFiles(Folder(path)).Select(Path.GetFileName).ToArray() : new string[0];
        public Stream Open(string name) => File.OpenRead(Path.Combine(Folder(Path.GetDirectoryName(name)), Path.GetFileName(name)));
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public bool LargeHeap { get; set; }
        public bool AllowBackup { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
        public string Value { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; set; }
        public Application() { Context = this; }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Context = this; }
        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public virtual Application Application => Application.Context as Application;
        public Window Window { get; } = new Window();
        public View CurrentFocus { get; internal set; }
        public View ContentView { get; private set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public ComponentName ComponentName => new ComponentName(GetType());
        public bool IsFinishing { get; private set; }

        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result result, Intent data) => OnActivityResult(requestCode, result, data);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        public bool RequestWindowFeature(WindowFeatures feature) => true;

        public void SetContentView(int layoutResId)
        {
            ContentView = LayoutInflater.Inflate(layoutResId, null);
            CurrentFocus = ContentView;
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread) action(); else Host.Post(action);
        }

        public override void StartActivity(Intent intent) => Host.StartActivity(this, intent);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);

        public virtual void Finish()
        {
            IsFinishing = true;
            Host.Post(() => Host.Finish(this));
        }

        public void FinishAffinity()
        {
            lock (Host.Activities) foreach (var a in Host.Activities.ToList()) a.Finish();
        }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public void StartForeground(int id, Notification notification) => Host.Print("notification", $"{id} foreground {notification}");
        public void StopSelf() { lock (Host.Services) Host.Services.Remove(GetType()); }
    }

    public abstract class IntentService : Service
    {
        readonly string name;
        readonly object gate = new object();
        protected IntentService(string name) { this.name = name; }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Each intent gets its own thread, serialized only by the lock, so intents may run out
            // of order and the service never stops itself. Android's IntentService handles them in
            // order on one worker and stops when the queue is empty.
            new Thread(() => { lock (gate) OnHandleIntent(intent); }) { IsBackground = true, Name = name }.Start();
            return StartCommandResult.NotSticky;
        }

        protected abstract void OnHandleIntent(Intent intent);
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long TotalMem { get; set; }
            public long AvailMem { get; set; }
        }

        public void GetMemoryInfo(MemoryInfo info)
        {
            var gc = GC.GetGCMemoryInfo();
            info.TotalMem = gc.TotalAvailableMemoryBytes;
            info.AvailMem = gc.TotalAvailableMemoryBytes - gc.MemoryLoadBytes;
        }
    }

    public class DownloadManager : Java.Lang.Object { }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }
        public IntentSender IntentSender { get; } = new IntentSender();
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, int flags) => new PendingIntent { Intent = intent };
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, int flags) => new PendingIntent { Intent = intent };
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Dialog : Java.Lang.Object
    {
        public string Title { get; protected set; }
        public string Message { get; protected set; }
        public bool Cancelable { get; protected set; } = true;
        public bool Showing { get; private set; }
        public void SetTitle(string title) { Title = title; }
        public void SetCancelable(bool cancelable) { Cancelable = cancelable; }

        public virtual void Show()
        {
            if (!Showing) lock (Host.Dialogs) Host.Dialogs.Add(this);
            Showing = true;
            Host.Print("dialog", Describe());
        }

        public void Hide() => Close();
        public void Dismiss() => Close();

        void Close()
        {
            Showing = false;
            lock (Host.Dialogs) Host.Dialogs.Remove(this);
        }

        public virtual string Describe() => $"{Title}: {Message}";
    }

    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;
        internal readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        internal Android.Widget.IListAdapter Items;
        internal EventHandler<DialogClickEventArgs> ItemHandler;

        public void SetMessage(string message)
        {
            bool changed = message != Message;
            Message = message;
            if (Showing && changed) Host.Print("dialog", Describe());
        }
        public void SetIcon(int iconId) { }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[ButtonPositive] = (text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[ButtonNegative] = (text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => Buttons[ButtonNeutral] = (text, handler);

        public override string Describe()
        {
            string text = $"{Title}: {Message}";
            for (int i = 0; Items != null && i < Items.Count; i++)
                text += $" ({i}) {Android.Widget.ArrayAdapterText.Of(Items, i)}";
            foreach (var b in Buttons.Values.Reverse()) text += $" [{b.Text}]";
            return text;
        }

        public void Press(string button)
        {
            if (Items != null && int.TryParse(button, out int index) && index >= 0)
            {
                ItemHandler?.Invoke(this, new DialogClickEventArgs(index));
                return;
            }
            var found = Buttons.FirstOrDefault(b => string.Equals(b.Value.Text, button, StringComparison.OrdinalIgnoreCase)
                || (button == "positive" && b.Key == ButtonPositive) || (button == "negative" && b.Key == ButtonNegative) || (button == "neutral" && b.Key == ButtonNeutral));
            if (found.Value.Text == null) throw new ArgumentException("no button " + button);
            Dismiss();
            found.Value.Handler?.Invoke(this, new DialogClickEventArgs(found.Key));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetIcon(int iconId) => this;
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton2(text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton3(text, handler); return this; }
            public Builder SetSingleChoiceItems(Android.Widget.IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = adapter;
                dialog.ItemHandler = handler;
                return this;
            }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) { }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public override string Describe() => $"progress: {Message}";
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 0x10, OngoingEvent = 0x2 }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class Notification : Java.Lang.Object
    {
        public Notification() { }
        public Notification(int icon, string tickerText, long when) { Title = tickerText; }
        public string Title { get; set; }
        public string Text { get; set; }
        public NotificationFlags Flags { get; set; }
        public NotificationDefaults Defaults { get; set; }
        public PendingIntent ContentIntent { get; set; }

        public void SetLatestEventInfo(Context context, string title, string text, PendingIntent intent)
        {
            Title = title;
            Text = text;
            ContentIntent = intent;
        }

        public override string ToString() => Defaults.HasFlag(NotificationDefaults.Sound) ? $"{Title}: {Text} (sound)" : $"{Title}: {Text}";

        public class Builder : Java.Lang.Object
        {
            protected readonly Notification notification = new Notification();
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(NotificationDefaults defaults) { notification.Defaults = defaults; return this; }
            /// <summary>
            /// Priority, auto-cancel and ongoing are ignored here, so Flags stay unset, unlike
            /// Android's builder.
            /// </summary>
            public Builder SetPriority(int priority) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public List<NotificationChannel> Channels { get; } = new List<NotificationChannel>();
        public void CreateNotificationChannel(NotificationChannel channel) => Channels.Add(channel);
        public void Notify(int id, Notification notification) => Host.Print("notification", $"{id} {notification}");
        /// <summary>
        /// Cancel does nothing; Android removes the notification with that id.
        /// </summary>
        public void Cancel(int id) { }
    }
}

namespace Android.App.Admin
{
    public class DevicePolicyManager : Java.Lang.Object
    {
        public static readonly HashSet<string> Owners = new HashSet<string>();
        public bool IsDeviceOwnerApp(string packageName) => Owners.Contains(packageName);
        public void ClearDeviceOwnerApp(string packageName) => Owners.Remove(packageName);
    }

    public class DeviceAdminReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Only the enabled action is dispatched; Android's receiver also routes disable and
            // other admin actions.
            if (intent?.Action == "android.app.action.DEVICE_ADMIN_ENABLED") OnEnabled(context, intent);
        }
        public virtual void OnEnabled(Context context, Intent intent) { }
    }
}

namespace Android.App.Usage
{
    public class NetworkStats : Java.Lang.Object
    {
        readonly Queue<Bucket> buckets = new Queue<Bucket>();
        public bool HasNextBucket => buckets.Count > 0;
        public bool GetNextBucket(Bucket bucket) => buckets.Count > 0 && bucket != null && bucket.From(buckets.Dequeue());

        public class Bucket : Java.Lang.Object
        {
            public long RxBytes { get; private set; }
            public long TxBytes { get; private set; }
            internal bool From(Bucket other) { RxBytes = other.RxBytes; TxBytes = other.TxBytes; return true; }
        }
    }

    public class NetworkStatsManager : Java.Lang.Object
    {
        /// <summary>
        /// Always empty, so usage queries see no traffic, unlike Android.
        /// </summary>
        public NetworkStats QueryDetailsForUid(Android.Net.ConnectivityType type, string subscriberId, long start, long end, int uid) => new NetworkStats();
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Put(string key, object value) { values[key] = value; }
        public void PutString(string key, string value) => Put(key, value);
        public ICollection<string> KeySet() => values.Keys;
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key)?.ToString();
        public bool ContainsKey(string key) => values.ContainsKey(key);
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static string Manufacturer => Host.Manufacturer;
        public static string Serial => "unknown";
        public static string Model => "stand-in";
        public static string Fingerprint => $"{Host.Manufacturer}/stand-in/{Host.SdkLevel}";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Host.SdkLevel;
            public static string Sdk => Host.SdkLevel.ToString();
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download", DirectoryPictures = "Pictures", DirectoryDocuments = "Documents";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Host.Directory("sdcard"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            foreach (var folder in new[] { DirectoryDownloads, DirectoryPictures, DirectoryDocuments })
                Host.Directory(System.IO.Path.Combine("sdcard", folder));
            return new Java.IO.File(ExternalStorageDirectory, type);
        }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public class Handler : Java.Lang.Object
    {
        readonly List<Timer> timers = new List<Timer>();
        int generation;

        public bool Post(Action action) { Host.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable runnable) => Post(runnable.Run);
        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                int due;
                lock (timers)
                {
                    if (!timers.Remove(timer)) return;
                    due = generation;
                }
                timer.Dispose();
                Host.Post(() => { if (due == Volatile.Read(ref generation)) action(); });
            });
            lock (timers) timers.Add(timer);
            timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
            return true;
        }

        /// <summary>
        /// The token is ignored and all pending delayed actions are dropped, as Android does for a
        /// null token. Actions handed to Post are not removed.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            lock (timers)
            {
                Interlocked.Increment(ref generation);
                foreach (var t in timers) t.Dispose();
                timers.Clear();
            }
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        public static bool IgnoringBatteryOptimizations = true;
        public bool IsIgnoringBatteryOptimizations(string packageName) => IgnoringBatteryOptimizations;
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock(tag);

        public class WakeLock : Java.Lang.Object
        {
            readonly string tag;
            public WakeLock(string tag) { this.tag = tag; }
            public bool IsHeld { get; private set; }
            /// <summary>
            /// Acquire and Release set a plain flag. Android's wake locks count acquires by
            /// default, so two acquires need two releases.
            /// </summary>
            public void Acquire() { IsHeld = true; Host.Print("wakelock", tag + " acquired"); }
            public void Release() { IsHeld = false; Host.Print("wakelock", tag + " released"); }
        }
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1, Full = 26 }

    public static class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy) { }

        public class VmPolicy : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public static class Process
    {
        public static int MyUid() => 10001;
    }

    public class RemoteException : Exception { }
}
