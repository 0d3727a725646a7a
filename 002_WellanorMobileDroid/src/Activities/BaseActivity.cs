/*
 * Provides the common base for the app's activities. On creation it hides the title bar, asks for
 * the runtime permissions listed in the shared Droid.App.NEEDED_PERMISSIONS, and logs through the
 * container-resolved ILogger. Permissions are requested in two rounds: first all missing
 * foreground permissions with request code 0, then, once those are all granted, background
 * location alone with code 1. On resume it registers itself as the app's current activity, and a
 * StartActivity overload routes one activity result back to a callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Java.Util;
using Android.Webkit;
using Plugin.TextToSpeech; 
using Android.Telecom;
using Android.Media;
using Wellanor.Mobile.UI.Logging;
using Unity;

namespace Wellanor.Mobile.Droid.Activities
{
    [Activity(Exported = true, Label = "wellanor movatix", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.FullSensor)]
    [IntentFilter(new[] { Intent.ActionSend })]
    public class BaseActivity : Activity
    {
        // Request code for the first permission round; OnRequestPermissionsResult reacts only to
        // this code and chains into the background-location request.
        private const int RequestIdAllPermissions = 0;
        // Request code for the separate background-location request; its result is not handled in
        // this class.
        private const int RequestIdBackgroundLocation = 1;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before any content is added, so this call stays
            // ahead of base.OnCreate and of any SetContentView in subclasses.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);
            RequestPermissions();
            App.Current.Container.Resolve<ILogger>().Info("Success - OnCreate");
        }

        protected override void OnResume()
        {
            try
            {
                // Set before base.OnResume so code reached during and after the resume finds this
                // activity as App.Current.CurrentActivity. A failure here is shown as a long toast
                // instead of ending the activity.
                Droid.App.Current.CurrentActivity = this;
                base.OnResume();
            }
            catch (Exception e)
            {
                Toast.MakeText(this, e.Message, ToastLength.Long).Show();
            }
        }

        // Holds a single pending callback. If StartActivity is called again before a result
        // arrives, the new callback replaces the old one and the first caller is never called
        // back.
        private Action<int, Result, Intent> _resultCallback;
        public void StartActivity(Intent intent, int resultCode, Action<int, Result, Intent> resultCallback)
        {
            _resultCallback = resultCallback;
            StartActivityForResult(intent, resultCode);
        }



        // The stored callback gets whichever result arrives next, whatever its request code, and
        // is cleared after one call. Subclasses that override this must call base to keep the
        // callback working.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (_resultCallback != null)
            {
                _resultCallback(requestCode, resultCode, data);
                _resultCallback = null;
            }
        }

        private void RequestPermissions()
        {
            // If API level is Q or higher, background location call is also required
            // https://developer.android.com/training/location/permissions#background
            // https://developer.android.com/about/versions/11/privacy/permissions#foreground-services
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
            {
                Droid.App.NEEDED_PERMISSIONS = Droid.App.NEEDED_PERMISSIONS.ToList().Append(Android.Manifest.Permission.AccessBackgroundLocation).ToArray();
            }

            // Keeps only the permissions not yet granted, checked against the application context.
            // Background location is removed next because it is asked for on its own, only after
            // the others are granted.
            var permissionsToRequest = Droid.App.NEEDED_PERMISSIONS.Where(permission => ContextCompat.CheckSelfPermission(Android.App.Application.Context, permission) != Android.Content.PM.Permission.Granted).ToList();

            // Ask for each permission separately for newer API levels
            permissionsToRequest.RemoveAll(permission => permission == Android.Manifest.Permission.AccessBackgroundLocation);

            // When nothing else is missing, the code goes straight to the background-location
            // request, which is otherwise only reached from the grant callback.
            if (permissionsToRequest.Any())
            {
                ActivityCompat.RequestPermissions(this, permissionsToRequest.ToArray(), RequestIdAllPermissions);
            }
            else
            {
                RequestBackgroundLocationPermission();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestIdAllPermissions)
            {
                // An empty grantResults array leaves this true, so the background request still
                // follows. If any single permission is denied, background location is not
                // requested again during this creation.
                var receivedAllPermissions = true;
                foreach (var grantResult in grantResults)
                {
                    if (grantResult != Android.Content.PM.Permission.Granted)
                    {
                        receivedAllPermissions = false;
                        break;
                    }
                }

                if (receivedAllPermissions)
                {
                    RequestBackgroundLocationPermission();
                }
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        private void RequestBackgroundLocationPermission()
        {
            // The separate background location request is made on API 29 and up, where the
            // permission exists.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29 && ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.AccessBackgroundLocation) != Android.Content.PM.Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.AccessBackgroundLocation }, RequestIdBackgroundLocation);
            }
        }

        // Both properties are set once, when the activity object is constructed, so Mobility keeps
        // the UserContext instance that Droid.App.Current held at that moment.
        public App App { get; } = Droid.App.Current;

        public UI.UserContext Mobility { get; } = Droid.App.Current.Mobility;
    }
}
