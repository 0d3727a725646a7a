// Android host stand-in: network, telephony, location, contacts, NFC, speech, permissions and the support library.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION", AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION",
                AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION", Internet = "android.permission.INTERNET",
                Camera = "android.permission.CAMERA", Nfc = "android.permission.NFC", WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE",
                RecordAudio = "android.permission.RECORD_AUDIO", ReadPhoneState = "android.permission.READ_PHONE_STATE",
                ReadContacts = "android.permission.READ_CONTACTS", WriteContacts = "android.permission.WRITE_CONTACTS",
                BindDeviceAdmin = "android.permission.BIND_DEVICE_ADMIN";
        }
    }

    public class Resource
    {
        public class Id
        {
            public const int Text1 = 16908308;
        }

        public class Integer
        {
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public string Path
        {
            get
            {
                if (Scheme == "file") return text.Substring(7);
                return System.Uri.TryCreate(text, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? u.AbsolutePath : text.Substring(text.IndexOf(':') + 1);
            }
        }

        public override string ToString() => text;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; set; }
        public bool IsConnectedOrConnecting => IsConnected;
        public ConnectivityType Type { get; set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Host.Network switch
        {
            "wifi" => new NetworkInfo { IsConnected = true, Type = ConnectivityType.Wifi },
            "mobile" => new NetworkInfo { IsConnected = true, Type = ConnectivityType.Mobile },
            "ethernet" => new NetworkInfo { IsConnected = true, Type = ConnectivityType.Ethernet },
            _ => null
        };
    }

    public static class TrafficStats
    {
        public static long GetUidTxBytes(int uid) => 0;
        public static long GetUidRxBytes(int uid) => 0;
    }
}

namespace Android.Telephony
{
    public enum NetworkType { Unknown = 0, Gprs = 1, Edge = 2, Umts = 3, Cdma = 4, Evdo0 = 5, EvdoA = 6, OneXrtt = 7, Hsdpa = 8, Hsupa = 9, Hspa = 10, Iden = 11, EvdoB = 12, Lte = 13, Ehrpd = 14, Hspap = 15, Nr = 20 }

    public class TelephonyManager : Java.Lang.Object
    {
        public static TelephonyManager FromContext(Context context) => (TelephonyManager)context.GetSystemService(Context.TelephonyService);
        public NetworkType NetworkType => Enum.TryParse<NetworkType>(Host.MobileType, true, out var t) ? t : NetworkType.Unknown;
        public string DeviceId => null;
        public string Line1Number => null;
    }
}

namespace Android.Telecom
{
    public class TelecomManager : Java.Lang.Object { }
}

namespace Android.Locations
{
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Speed { get; set; }
        public long Time { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps", NetworkProvider = "network";
        static readonly List<(string Provider, ILocationListener Listener)> listeners = new List<(string, ILocationListener)>();

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (Host.DeniedPermissions.Contains(Manifest.Permission.AccessFineLocation)) throw new Java.Lang.Exception("SecurityException: location permission");
            lock (listeners) listeners.Add((provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners) listeners.RemoveAll(l => l.Listener == listener);
        }

        public bool IsProviderEnabled(string provider) => provider != GpsProvider || Host.GpsEnabled;
        public Location GetLastKnownLocation(string provider) => Host.GpsFix;

        public static void Fix(double latitude, double longitude, float speed)
        {
            Host.GpsFix = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude, Speed = speed, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            List<ILocationListener> targets;
            lock (listeners) targets = listeners.Select(l => l.Listener).ToList();
            foreach (var l in targets) l.OnLocationChanged(Host.GpsFix);
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";

        public static class Secure
        {
            public const string AndroidId = "android_id";
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Host.AndroidId : null;
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output";

        public static class MediaColumns
        {
            public const string DisplayName = "_display_name", MimeType = "mime_type", RelativePath = "relative_path", Title = "title";
        }

        public static class Images
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");

                public static class InterfaceConsts
                {
                    public const string Title = MediaColumns.Title, MimeType = MediaColumns.MimeType, DisplayName = MediaColumns.DisplayName;
                }

                public static string InsertImage(ContentResolver resolver, Android.Graphics.Bitmap source, string title, string description)
                {
                    var values = new ContentValues();
                    values.Put(MediaColumns.DisplayName, title);
                    var uri = resolver.Insert(ExternalContentUri, values);
                    using (var stream = resolver.OpenOutputStream(uri)) source.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                    return uri.ToString();
                }
            }
        }
    }

    public static class ContactsContract
    {
        public static class Contacts
        {
            public static class InterfaceConsts
            {
                public const string DisplayName = "display_name";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");

                public static class InterfaceConsts
                {
                    public const string DisplayName = "display_name", Data1 = "data1";
                }
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    public class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;
        public ListCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }
        public bool MoveToNext() => ++position < rows.Count;
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public string GetString(int columnIndex) => rows[position][columnIndex];
        public void Close() { }
    }
}

namespace Android.Nfc
{
    public class NfcAdapter : Java.Lang.Object
    {
        public static bool Enabled = true;
        public bool IsEnabled => Enabled;
    }

    public class NfcManager : Java.Lang.Object
    {
        public static bool Present = true;
        public NfcAdapter DefaultAdapter => Present ? new NfcAdapter() : null;
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH", ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL",
            LanguageModelFreeForm = "free_form", ExtraPrompt = "android.speech.extra.PROMPT", ExtraMaxResults = "android.speech.extra.MAX_RESULTS",
            ExtraLanguage = "android.speech.extra.LANGUAGE", ExtraResults = "android.speech.extra.RESULTS",
            ExtraSpeechInputCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS",
            ExtraSpeechInputPossiblyCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS",
            ExtraSpeechInputMinimumLengthMillis = "android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS";
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
            => Host.DeniedPermissions.Contains(permission) ? Android.Content.PM.Permission.Denied : Android.Content.PM.Permission.Granted;
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Host.Print("permission", string.Join(",", permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1) + (Host.DeniedPermissions.Contains(p) ? " denied" : " granted"))));
            var results = permissions.Select(p => Android.Support.V4.Content.ContextCompat.CheckSelfPermission(activity, p)).ToArray();
            Host.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public class NotificationCompat
    {
        public class Builder : Notification.Builder
        {
            public Builder(Context context, string channelId) : base(context, channelId) { }
        }
    }
}
