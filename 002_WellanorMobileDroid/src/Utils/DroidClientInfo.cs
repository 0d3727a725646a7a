/*
 * Supplies Android details for IClientInfo. The device id and app version are fixed at
 * construction, and a Device record is built on each GetDevice call. System services are fetched
 * once and reused, but the connection properties query them afresh on every read, so two reads can
 * disagree. The barcode device is looked up in the Unity container at call time, so a manager
 * registered after construction still appears.
 */
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Barcodes;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Utils;
using Unity;
using Android.Content;
using Android.Net;
using Android.Telephony;
using Android.Provider;
using Android.OS;
using Android.App;

namespace Wellanor.Mobile.Droid.Utils
{
    public class DroidClientInfo : IClientInfo
    {
        private UnityContainer container;
        private ConnectivityManager connectivityManager;
        private TelephonyManager telephonyManager;

        public DroidClientInfo(UnityContainer container)
        {
            this.container = container;

            connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            telephonyManager = TelephonyManager.FromContext(Application.Context);

            // The version is read once here and reused by GetDevice, while the application label
            // there is read fresh from the package manager.
            Version = new VersionInfo(Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName);

            // get android device id
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                var id = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
                // A null ANDROID_ID falls back to a random GUID that is new for every instance, so
                // the id is then not stable across app starts.
                DeviceId = id ?? System.Guid.NewGuid().ToString();
            }
            else
            {
                // Releases before API 29 use Build.Serial directly, with no fallback.
                DeviceId = Build.Serial;
            }
        }


        public string DeviceId { get; private set; }


        public VersionInfo Version { get; private set; }


        public Device GetDevice()
        {
            // IsRegistered is checked first because Unity's Resolve throws for an unregistered
            // interface. Without a manager, BarcodeDevice is null.
            var barcodeManager = container.IsRegistered<IBarcodeManager>() ? container.Resolve<IBarcodeManager>() : null;

            var device = new Device()
            {
                DeviceId = DeviceId,
                ApplicationName = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).ApplicationInfo.LoadLabel(Application.Context.PackageManager),
                ApplicationVersion = Version.ToString(),
                PackageId = Application.Context.PackageName,
                OperatingSystem = $"Android {Build.VERSION.SdkInt} API {Build.VERSION.Sdk}",
                Hardware = Build.Fingerprint,
                BarcodeDevice = barcodeManager?.Id
            };

            return device;
        }

        public InternetConnectionType GetInetConnection()
        {
            // No service, no active network, or a network that is not connected all report None.
            if (connectivityManager?.ActiveNetworkInfo == null || !connectivityManager.ActiveNetworkInfo.IsConnected)
            {
                return InternetConnectionType.None;
            }
            else if (connectivityManager.ActiveNetworkInfo.IsConnected && connectivityManager.ActiveNetworkInfo.Type == ConnectivityType.Wifi)
            {
                return InternetConnectionType.WLAN;
            }
            else if (connectivityManager.ActiveNetworkInfo.IsConnected && connectivityManager.ActiveNetworkInfo.Type == ConnectivityType.Mobile)
            {
                // Mobile data is split by radio technology through IsConnectionFast.
                return IsConnectionFast() ? InternetConnectionType.FastWWAN : InternetConnectionType.SlowWWAN;
            }
            else if (connectivityManager.ActiveNetworkInfo.IsConnected && connectivityManager.ActiveNetworkInfo.Type == ConnectivityType.Ethernet)
            {
                return InternetConnectionType.Ethernet;
            }
            // Connected networks of other types, such as Bluetooth or VPN, also report None.
            return InternetConnectionType.None;
        }

        /// <summary>
        /// True when there is no connection, that is, whenever the type is None.
        /// </summary>
        public bool NoInetConnection
        {
            get
            {
                return GetInetConnection() == InternetConnectionType.None;
            }
        }

        public bool SlowInetConnection
        {
            get
            {
                // True for None or SlowWWAN. The two comparisons may call GetInetConnection twice,
                // each time reading the active network again.
                return GetInetConnection() == InternetConnectionType.None || GetInetConnection() == InternetConnectionType.SlowWWAN;
            }
        }

        /// <summary>
        /// Maps the radio technology to fast or slow. UMTS, EVDO, HSPA variants, eHRPD, LTE and NR
        /// count as fast; any type not listed counts as slow.
        /// </summary>
        private bool IsConnectionFast()
        {
            // Reads the current radio type on each call, so the result follows a hand-over, say
            // from LTE to EDGE.
            switch (telephonyManager.NetworkType)
            {
                case NetworkType.Gprs:
                    return false;
                case NetworkType.Edge:
                    return false;
                case NetworkType.Umts:
                    return true;
                case NetworkType.Cdma:
                    return false;
                case NetworkType.OneXrtt:
                    return false;
                case NetworkType.Ehrpd:
                    return true;
                case NetworkType.EvdoB:
                    return true;
                case NetworkType.Evdo0:
                    return true;
                case NetworkType.EvdoA:
                    return true;
                case NetworkType.Hspap:
                    return true;
                case NetworkType.Hspa:
                    return true;
                case NetworkType.Hsupa:
                    return true;
                case NetworkType.Hsdpa:
                    return true;
                case NetworkType.Iden:
                    return false;
                case NetworkType.Lte:
                    return true;
                case NetworkType.Nr:
                    return true;
                case NetworkType.Unknown:
                    return false;
                default:
                    return false;
            }
        }
    }
}
