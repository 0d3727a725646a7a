/*
 * Sets up the Android application process. The constructor creates a Unity dependency container,
 * hooks both managed and Java-side unhandled-exception events, fills the container with platform
 * services, asks the user to exempt the app from battery optimization, and finally builds the UI
 * user context on that container. RegisterInstances is async void, so it can hand control back to
 * the constructor before its last registrations are done. Code that needs those services awaits
 * WaitForRegistrationFinished, which completes only when RegisterInstances reaches its final line.
 * A crash is logged with a marker prefix and ends the process, and IsRestartedAfterCrash later
 * looks for that marker in the last logged event.
 */
using System;
using Android.Runtime;
using Wellanor.Mobile.UI.Storage.Sqlite;
using Wellanor.Mobile.UI.Storage;
using Wellanor.Mobile.UI.Logging.Sqlite;
using Wellanor.Mobile.UI.Logging;
using Wellanor.Mobile.UI.Locations;
using Unity;
using System.Threading.Tasks;
using Xamarin.Forms;
using Unity.Resolution;
using Wellanor.Mobile.Droid.Location;
using Wellanor.Mobile.Droid.Medias;
using Wellanor.Mobile.UI.Medias;
using Wellanor.Mobile.Droid.Tasks;
using Wellanor.Mobile.UI.Tasks;
using Wellanor.Mobile.Droid.Action;
using Wellanor.Mobile.UI.Action;
using Wellanor.Mobile.UI.Barcodes;
using Wellanor.Mobile.Droid.Barcodes;
using Wellanor.Jedi.Mobile.Droid.NFC;
using Wellanor.Mobile.UI.SecLock;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.UI.Utils;
using Wellanor.Mobile.Droid.Utils;

namespace Wellanor.Mobile.Droid
{

    [Android.App.Application(LargeHeap = true, AllowBackup = true)]
    public class App : Android.App.Application
    {
        #region STATIC MEMBERS
        /// <summary>
        /// Prefix written at the start of every crash log message and searched for by
        /// IsRestartedAfterCrash, so the writer and the reader both depend on this one value.
        /// </summary>
        public const string UNHANDLED_EXCEPTION_IDENTIFIER = "+++ Unhandled exception +++";

        public static App Current
        {
            get
            {
                // Context is the Android application context; the as cast yields null rather than
                // throwing if that object is not this App type.
                return Context as App;
            }
        }

        public static string[] NEEDED_PERMISSIONS = new string[]{
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.Internet,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.Nfc,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.RecordAudio,
            Android.Manifest.Permission.ReadPhoneState,
            Android.Manifest.Permission.ReadContacts,
            Android.Manifest.Permission.WriteContacts,
        };

        #endregion

        #region INSTANCE MEMBERS

        public Unity.UnityContainer Container { get; }

        public Wellanor.Mobile.UI.UserContext Mobility { get; private set; }


        public bool IsRestartedAfterCrash
        {
            get
            {
                // True only when the most recent logged event's message contains the crash marker;
                // a null event or null message falls through the null-conditional chain, and ==
                // true turns that into false. ILogger must already be registered for the Resolve
                // to succeed.
                return Container.Resolve<ILogger>().GetLastEvent()?.Message?.Contains(UNHANDLED_EXCEPTION_IDENTIFIER) == true;
            }
        }

        public BaseActivity CurrentActivity { get; set; }

        #endregion

        public App(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            // Created first because the exception hooks, RegisterInstances and the UserContext
            // below all work through this container.
            this.Container = new UnityContainer();

            // Register hooks for exception-handling
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // Exceptions raised through the Java side of the Android runtime arrive on this event
            // rather than on the AppDomain one, so both are hooked and routed to the same handler.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            // Runs synchronously up to its first await, which happens only on the barcode path, so
            // the constructor may continue before that registration ends.
            RegisterInstances(this.Container);

            this.CheckAndPromptForBatteryOptimization();

            // Built last so it receives a container that already holds the logger, storage and
            // other providers.
            this.Mobility = new UI.UserContext(this.Container);
        }

        #region EXCEPTION HANDLING

        private void AndroidEnvironment_UnhandledExceptionRaiser(object er, RaiseThrowableEventArgs e)
        {
            this.OnUnHandledException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; then the cast gives null and the log
            // message gets empty text through the null-conditional operators.
            this.OnUnHandledException(e.ExceptionObject as Exception);
        }

        private void OnUnHandledException(Exception exc)
        {
            Container.Resolve<ILogger>().Error($"{UNHANDLED_EXCEPTION_IDENTIFIER} {exc?.Message}: {exc?.StackTrace}", exc);
            // Ends the process with exit code 2 right after logging, so on the next start the
            // crash entry is still the last logged event.
            System.Environment.Exit(2);
        }

        #endregion

        private async void RegisterInstances(Unity.UnityContainer container)
        {
            // Registered first because the logger below reads DeviceId from it.
            container.RegisterInstance(typeof(IClientInfo), new Utils.DroidClientInfo(container));

            #region STORAGE PROVIDER
            container.RegisterInstance(typeof(IMobilityStorageProvider), new SqliteStorageProvider(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)));
            // The same SQLite provider instance also serves as log storage through the as cast.
            container.RegisterInstance(typeof(ILogStorageProvider), container.Resolve<IMobilityStorageProvider>() as ILogStorageProvider);
            #endregion

            #region LOGGING
            // Depends on the two earlier registrations: log storage for persistence and client
            // info for the device id.
            container.RegisterInstance(typeof(ILogger), new SqliteLogger(container.Resolve<ILogStorageProvider>()) { DeviceID = container.Resolve<IClientInfo>().DeviceId });
            #endregion

            #region LOCALISATION


            // Any exception from the location manager is swallowed, leaving ILocationProvider
            // unregistered while startup continues.
            try
            {
                container.RegisterInstance<ILocationProvider>(new DroidLocationManager());
            }
            catch (Exception)
            {

            }


            #endregion

            #region MEDIAS

            container.RegisterInstance<IMediaManager>(new DroidMediaManager());

            #endregion

            #region BACKGROUND TASKS

            container.RegisterInstance<IBackgroundTasksLauncher>(DroidBackgroundTasksLauncher.Instance);

            #endregion

            #region ACTIONS

            container.RegisterInstance<IActionHandler>(new DroidActionHandler());

            #endregion

            #region BARCODE MANAGERS

            string man = Android.OS.Build.Manufacturer;
            // A null manufacturer yields false through ?. and == true. Only devices whose
            // lower-cased manufacturer matches get the barcode managers and ISecLockManager.
            if (man?.ToLower()?.Equals("honeywell") == true)
            {
                // The only await in this method; on this path, control returns to the constructor
                // here and the rest resumes later.
                await DroidBarcodeManagerRegistrar.RegisterDefault(container);


                container.RegisterInstance<ISecLockManager>(new DroidSecLockManager());
            }

            #endregion




            // Completes the task awaited by WaitForRegistrationFinished; it is reached only if no
            // earlier step throws, and the location step is the only guarded one.
            this.tcsRegistration.SetResult(true);
        }

        #region RESTART ON CRASH

        public void CheckAndPromptForBatteryOptimization()
        {
            // Applies only above API level 30, that is from Android 12 on.
            if ((int)Android.OS.Build.VERSION.SdkInt > 30)
            {
                Android.OS.PowerManager powerManager = (Android.OS.PowerManager)GetSystemService(Android.Content.Context.PowerService);

                if (!powerManager.IsIgnoringBatteryOptimizations(PackageName))
                {
                    Android.Content.Intent intent = new Android.Content.Intent(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                    // The package: URI names this app so that the system dialog asks about it.
                    intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
                    // NewTask is needed because the activity is started from the application
                    // context, not from an activity.
                    intent.SetFlags(Android.Content.ActivityFlags.NewTask);
                    try
                    {
                        // Devices without this settings screen throw ActivityNotFoundException,
                        // which is ignored so startup goes on.
                        StartActivity(intent);
                    }
                    catch (Android.Content.ActivityNotFoundException)
                    {
                    }
                }
            }



        }

        #endregion

        #region INIT

        /// <summary>
        /// Created by the field initializer, which runs before the constructor body starts
        /// registration, and completed once at the end of RegisterInstances.
        /// </summary>
        private TaskCompletionSource<bool> tcsRegistration = new TaskCompletionSource<bool>();
        public async Task<bool> WaitForRegistrationFinished()
        {
            // Returns immediately once SetResult has run; earlier callers wait until then.
            await tcsRegistration.Task;
            return true;
        }

        #endregion
    }
}
