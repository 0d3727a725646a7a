/*
 * Wraps the Android location service as the app's location provider and as its own update
 * listener. The constructor registers this object for updates from GPS first and falls back to the
 * network provider, keeping whichever one registered. Callbacks store each new fix, while Position
 * and GetSpeed query the chosen provider's last known fix directly. The system service handle and
 * the enabled flag are static, so all instances share them. When the chosen provider is disabled,
 * the other one is tried and becomes current if it registers.
 */
using System;
using Android.App;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Wellanor.Mobile.Droid.Utils;
using Wellanor.Mobile.UI.Locations;

namespace Wellanor.Mobile.Droid.Location
{
    public class DroidLocationManager : Java.Lang.Object, ILocationProvider, ILocationListener
    {
        /// <summary>
        /// Static and shared by all instances; it holds the state of whichever provider was last
        /// registered or reported disabled, which need not be currentProvider.
        /// </summary>
        public static bool enabled;
        static LocationManager locationManager = (LocationManager)Application.Context.GetSystemService("location");
        Android.Locations.Location currentLocation;

        private long timeThreshold = 30000; // In Millisekunden
        private int movementThreshold = 50; // In Meter
        /// <summary>
        /// Stays GPS when neither provider registers in the constructor, so later queries still go
        /// to GPS.
        /// </summary>
        private string currentProvider = LocationManager.GpsProvider;

        public DroidLocationManager()
        {
            if (TryUseProvider(LocationManager.GpsProvider))
            {
                this.currentProvider = LocationManager.GpsProvider;
            }
            else if (TryUseProvider(LocationManager.NetworkProvider))
            {
                this.currentProvider = LocationManager.NetworkProvider;
            }
        }

        /// <summary>
        /// Success only means the calls did not throw; the provider may still be disabled, which is
        /// recorded in enabled. An exception, for example from a provider that does not exist,
        /// returns false and leaves currentProvider to the caller.
        /// </summary>
        private bool TryUseProvider(String provider)
        {
            try
            {
                // timeThreshold and movementThreshold are the minimum interval and the minimum
                // distance between updates sent to OnLocationChanged.
                locationManager.RequestLocationUpdates(provider, this.timeThreshold, this.movementThreshold, this);
                enabled = locationManager.IsProviderEnabled(provider);
                this.currentLocation = locationManager.GetLastKnownLocation(provider);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public int MovementThreshold
        {
            set
            {
                this.movementThreshold = value;

                // Removing first drops every registration of this listener, so afterwards only
                // currentProvider reports, now with the new distance.
                locationManager.RemoveUpdates(this);
                locationManager.RequestLocationUpdates(this.currentProvider, this.timeThreshold, this.movementThreshold, this);
            }
            get { return this.movementThreshold; }
        }

        /// <summary>
        /// Get the last known position
        /// </summary>
        public Wellanor.Mobile.UI.Locations.Location Position
        {
            get
            {
                // Each read refreshes currentLocation from the system and overwrites the last fix
                // delivered to OnLocationChanged; it is null while the provider has no fix.
                currentLocation = locationManager.GetLastKnownLocation(this.currentProvider);

                if (this.currentLocation != null)
                {
                    // Location.Time counts milliseconds since the Unix epoch in UTC, so adding it
                    // to the epoch and converting gives the fix time in local time.
                    DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    dt = dt.AddMilliseconds(this.currentLocation.Time);

                    return new Wellanor.Mobile.UI.Locations.Location(this.currentLocation.Latitude, this.currentLocation.Longitude, dt.ToLocalTime());
                }

                return null;
            }
        }

        public float GetSpeed
        {
            get
            {
                currentLocation = locationManager.GetLastKnownLocation(this.currentProvider);
                // Speed is in metres per second; with no last known fix the result is 0.
                var speed = this.currentLocation?.Speed ?? 0;
                return speed;
            }

        }

        public void OnLocationChanged(Android.Locations.Location location)
        {
            this.currentLocation = location;
        }

        public void OnProviderDisabled(String provider)
        {
            enabled = locationManager.IsProviderEnabled(provider);
            // The dialog appears for any disabled provider, including one that is not current.
            DialogHelper.ShowErrorDialog(String.Format("Standortbestimmung per {0} ist in den Einstellungen deaktiviert.", provider));

            // Only losing the current provider triggers a switch; if the other provider also fails
            // to register, currentProvider stays on the disabled one.
            if (provider == this.currentProvider)
            {
                if (provider == LocationManager.GpsProvider)
                {
                    if (TryUseProvider(LocationManager.NetworkProvider))
                    {
                        this.currentProvider = LocationManager.NetworkProvider;
                    }
                } 
                else if (provider == LocationManager.NetworkProvider)
                {
                    if (TryUseProvider(LocationManager.GpsProvider))
                    {
                        this.currentProvider = LocationManager.GpsProvider;
                    }
                }
            }
        }

        public void OnProviderEnabled(String provider)
        {
        }

        public void OnStatusChanged(String provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }

        public static LocationManager GetLocationManager()
        {
            return locationManager;
        }
    }
}
