/*
 * Runs the login screen. It fills the login fields from stored login data or from scanned login
 * codes, which come either as hardware scanner events or from the camera via ZXing, and signs in
 * through the app's Mobility service. After a successful login it asks for an update. If one
 * exists, it downloads the package into the public Downloads folder and then opens ShowNote to
 * install it, hands over to a separate update app and exits, or goes straight to BrowserActivity.
 * Static fields carry the session flag and the update outcome across instances. ShowNote asks the
 * user to confirm and then starts the system installer on the downloaded file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Wellanor.Mobile.Api;
using Wellanor.Mobile.Model.Service;
using Wellanor.Mobile.UI;
using Wellanor.Mobile.UI.Config;
using Wellanor.Mobile.UI.Enums;
using Wellanor.Mobile.UI.Exceptions;
using Unity;
using Uri = System.Uri;

namespace Wellanor.Mobile.Droid.Activities
{
    /// <summary>
    /// SingleInstance keeps one instance in its own task. Because keyboard and orientation changes
    /// are declared here, a rotation calls OnConfigurationChanged instead of recreating the
    /// activity.
    /// </summary>
    [Android.App.Activity(Label = "wellanor movatix", MainLauncher = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class LoginActivity : BaseActivity
    {
        /// <summary>
        /// Filled by GetInstalledApplicationsList, which appends on every call, so repeated calls
        /// add the same package names again.
        /// </summary>
        private ArrayList packageName = new ArrayList();
        private NotificationManager _notificationManager;
        /// <summary>
        /// Read only by StartUpdateApp, which sends a placeholder "app_name" extra while this stays
        /// empty.
        /// </summary>
        static string appName = "";
        /// <summary>
        /// Static, so it survives new instances of the activity. Each path that starts
        /// BrowserActivity sets it true, OnResume uses it to return to the browser, and
        /// SetSessionState lets other code reset it.
        /// </summary>
        static bool isActiveSession = false;
        /// <summary>
        /// Outcome of the last DownloadUpdate. OnCreate resets it to NONE, and Login branches on it
        /// through the qualified name LoginActivity.update, because Login's local variable of the
        /// same name hides it.
        /// </summary>
        private static UpdateEnum update;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // If Mobility, its Configuration or the Orientation string is null or empty, the
            // screen is locked to portrait; any configured value lets the sensor decide. This is
            // set before base.OnCreate so the first layout already uses it.
            if (string.IsNullOrEmpty(this.App.Mobility?.Configuration?.Orientation))
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait; // fix on android 8.x fullscreen
            }
            else
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Sensor;
            }

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoginView);

            // utils
            var policy = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(policy.Build());

            update = UpdateEnum.NONE;

            // The camera login button starts hidden. It is shown and wired only when the
            // manufacturer string is non-null and differs from the one tested. A null manufacturer
            // makes the lifted comparison null, the ?? gives false, and the button stays hidden.
            var button = FindViewById<Button>(Resource.Id.btnLoginCam);
            button.Visibility = ViewStates.Invisible;
            var manufaktur = Android.OS.Build.Manufacturer;
            if (!manufaktur?.ToLower()?.Equals("honeywell") ?? false)
            {
                button.Visibility = ViewStates.Visible;
                button.Click += LoginByCam_Click;
            }


            var version = FindViewById<TextView>(Resource.Id.txvVersion);
            // Shows the installed package's versionName, the same value DownloadUpdate compares
            // against.
            version.Text = $"Version {PackageManager.GetPackageInfo(PackageName, (Android.Content.PM.PackageInfoFlags)0).VersionName}";


            // Stored credentials are stripped of both passwords before use, so only server, user
            // name and identification are prefilled. The two hash fields stay empty until a code
            // is scanned.
            var login = App.Container.Resolve<UI.Storage.IMobilityStorageProvider>().ReadLoginData();
            if (login != null)
            {
                login.Password = null;
                login.IdentificationPassword = null;
                FindViewById<TextView>(Resource.Id.txvLoginServer).Text = login?.Server;
                FindViewById<TextView>(Resource.Id.txvLoginName).Text = login?.Username;
                FindViewById<TextView>(Resource.Id.txvLoginID).Text = login?.Identification;
            }

            // Login catches its own exceptions, so the awaited call in this async handler does not
            // crash the UI thread on a failed login.
            FindViewById<Button>(Resource.Id.btnLogin).Click += async (sender, e) =>
            {
                await Login();
            };
        }

        /// <summary>
        /// Unsubscribes from scanner events so scans do not reach a paused screen. Resolution
        /// failures are swallowed, since the scanner service may be unavailable.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            try
            {
                var manager = App.Container.Resolve<UI.Barcodes.IBarcodeManager>();
                manager.OnBarcodeReceived -= OnBarcodeReceived;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Async void lifecycle method. If a session is active it forwards to BrowserActivity at
        /// once, then waits for registration and subscribes to scanner events only when
        /// registration succeeded. OnPause removes this subscription again.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();
            if (isActiveSession)
            {
                RunOnUiThread(() =>
                {
                    Intent intent = new Intent(this, typeof(BrowserActivity));
                    isActiveSession = true;
                    StartActivity(intent);
                });
            }
            var success = await Droid.App.Current.WaitForRegistrationFinished();
            if (success)
            {
                try
                {
                    var manager = App.Container.Resolve<UI.Barcodes.IBarcodeManager>();
                    manager.OnBarcodeReceived += OnBarcodeReceived;
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Dispatches on the barcode format string. "QR" comes from the hardware scanner and
        /// "KAMERA" from LoginByCam_Click; both fill the login fields. Code128 of exactly 7
        /// characters is accepted without action, and Code128 of any other length, DATAMATRIX and
        /// every other format show the invalid-code toast. Field updates go through RunOnUiThread
        /// because the event may arrive on another thread.
        /// </summary>
        public void OnBarcodeReceived(object sender, UI.Barcodes.BarcodeEventArgs e)
        {
            QrCodeLogin qr = null;

            if (e.Barcode.Format.Equals("QR"))
            {
                try
                {
                    // If parsing throws, the catch shows the toast and qr stays null, so the
                    // automatic login below is skipped.
                    qr = QrCodeLogin.FromData(e?.Barcode?.Text);

                    RunOnUiThread(() =>
                    {
                        // Each value pair follows one rule: a non-empty value sets the field and
                        // its hash, an empty value with its Clear flag wipes both, and otherwise
                        // both are left unchanged. For example, a code carrying only a server
                        // changes only the server field.
                        FindViewById<TextView>(Resource.Id.txvLoginServer).Text = qr.Server;

                        if (!string.IsNullOrEmpty(qr.Username))
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginName).Text = qr.Username;
                            FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = qr.UsernameHash;
                        }
                        else if (qr.ClearUsername)
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginName).Text = null;
                            FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                        }

                        if (!string.IsNullOrEmpty(qr.Identification))
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginID).Text = qr.Identification;
                            FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = qr.IdentificationHash;
                        }
                        else if (qr.ClearIdentification)
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginID).Text = null;
                            FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                        }
                    });
                }
                catch
                {
                    RunOnUiThread(() => { Toast.MakeText(this, "Ungültiger oder fehlerhafter QR Anmeldecode", ToastLength.Long).Show(); });
                }

                // Auto-login runs only when the code sets Login. Removing and then re-adding the
                // handler leaves exactly one subscription before Login starts.
                if (qr?.Login ?? false)
                {
                    RunOnUiThread(async () =>
                    {
                        var manager = App.Container.Resolve<UI.Barcodes.IBarcodeManager>();
                        manager.OnBarcodeReceived -= OnBarcodeReceived;
                        manager.OnBarcodeReceived += OnBarcodeReceived;
                        await Login();
                        // The hash fields are cleared after Login returns, so secrets taken from
                        // the code do not stay on screen. On failure Login has already cleared
                        // them.
                        FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                        FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                    });
                }

            }
            else if (e.Barcode.Format.Equals("KAMERA"))
            {
                try
                {
                    // Same parsing and field rules as the QR branch, but the scanner subscription
                    // is left as it is.
                    qr = QrCodeLogin.FromData(e?.Barcode?.Text);

                    RunOnUiThread(() =>
                    {
                        FindViewById<TextView>(Resource.Id.txvLoginServer).Text = qr.Server;

                        if (!string.IsNullOrEmpty(qr.Username))
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginName).Text = qr.Username;
                            FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = qr.UsernameHash;
                        }
                        else if (qr.ClearUsername)
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginName).Text = null;
                            FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                        }

                        if (!string.IsNullOrEmpty(qr.Identification))
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginID).Text = qr.Identification;
                            FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = qr.IdentificationHash;
                        }
                        else if (qr.ClearIdentification)
                        {
                            FindViewById<TextView>(Resource.Id.txvLoginID).Text = null;
                            FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                        }
                    });
                }
                catch
                {
                    RunOnUiThread(() => { Toast.MakeText(this, "Ungültiger oder fehlerhafter QR Anmeldecode", ToastLength.Long).Show(); });
                }

                if (qr?.Login ?? false)
                {
                    RunOnUiThread(async () =>
                    {
                        await Login();
                        FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                        FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                    });
                }

            }
            else if (e.Barcode.Format == "Code128")
            {
                // A 7-character Code128 is silently accepted; any other length is reported as
                // invalid.
                if (e.Barcode.Text.Length != 7)
                {
                    RunOnUiThread(() => { Toast.MakeText(this, "Ungültiger oder fehlerhafter QR Anmeldecode", ToastLength.Long).Show(); });
                }
            }
            else if (e.Barcode.Format == "DATAMATRIX")
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Ungültiger oder fehlerhafter QR Anmeldecode", ToastLength.Long).Show(); });
            }
            else
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Ungültiger oder fehlerhafter QR Anmeldecode", ToastLength.Long).Show(); });
            }
        }

        /// <summary>
        /// Any result from any activity started for a result launches the update app, closes every
        /// activity in the task and ends the process. If the update app is missing, StartUpdateApp
        /// throws before the exit is reached.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            StartUpdateApp();
            FinishAffinity();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Builds LoginData from the five text fields, signs in, checks for an update and picks the
        /// next screen. The offline check only shows a dialog; the login attempt still runs
        /// afterwards.
        /// </summary>
        private async System.Threading.Tasks.Task Login()
        {
            if (!Droid.Utils.Helpers.IsOnline(this))
            {
                Droid.Utils.DialogHelper.ShowErrorDialog("Bitte prüfen Sie die Internetverbindung");
            }

            try
            {
                // Mobility progress messages are forwarded to the progress dialog. The finally
                // block removes the handler so repeated attempts do not stack subscriptions.
                Droid.Utils.DialogHelper.ShowProgress("Anmeldung am Server...");
                Droid.App.Current.Mobility.OperationProgress += Mobility_OperationProgress;
                var manufaktur = Android.OS.Build.Manufacturer;
                LoginData login = null;
                // Non-matching manufacturers get LoginData(false), all others the parameterless
                // constructor. The field mapping is the same in both cases.
                if (!manufaktur?.ToLower()?.Equals("honeywell") ?? false)
                {
                    login = new LoginData(false)
                    {
                        Server = FindViewById<TextView>(Resource.Id.txvLoginServer)?.Text,
                        Username = FindViewById<TextView>(Resource.Id.txvLoginName)?.Text,
                        Password = FindViewById<TextView>(Resource.Id.txvLoginNameHash)?.Text,
                        Identification = FindViewById<TextView>(Resource.Id.txvLoginID)?.Text,
                        IdentificationPassword = FindViewById<TextView>(Resource.Id.txvLoginIDPass)?.Text
                    };
                }
                else
                {
                    login = new LoginData()
                    {
                        Server = FindViewById<TextView>(Resource.Id.txvLoginServer)?.Text,
                        Username = FindViewById<TextView>(Resource.Id.txvLoginName)?.Text,
                        Password = FindViewById<TextView>(Resource.Id.txvLoginNameHash)?.Text,
                        Identification = FindViewById<TextView>(Resource.Id.txvLoginID)?.Text,
                        IdentificationPassword = FindViewById<TextView>(Resource.Id.txvLoginIDPass)?.Text
                    };
                }
                // A failure here skips the update check; the catch blocks show the message and
                // clear both secret fields.
                await Droid.App.Current.Mobility.Login(login);

                Droid.Utils.DialogHelper.UpdateProgress("Prüfe Aktualisierungen...");
                // A null response means no update, and the user goes straight to BrowserActivity.
                var update = await Droid.App.Current.Mobility.CheckUpdate();
                if (update != null)
                {
                    // Shows the last path segment of AppxUrl; a path ending in /pkg/app.apk
                    // displays "=> app.apk...". A relative or malformed URL makes the Uri
                    // constructor throw into the general catch.
                    Droid.Utils.DialogHelper.UpdateProgress($"=> {new Uri(update.AppxUrl).Segments.Last()}...");
                    await DownloadUpdate(update);

                    // DownloadUpdate has just set the static state. UPDATE opens ShowNote,
                    // DOWNGRADE hands over to the update app, and NONE (download failed, no
                    // downgrade) continues to the browser.
                    if (LoginActivity.update == UpdateEnum.UPDATE)
                    {
                        Intent intentMesOut = new Intent(this, typeof(ShowNote));
                        StartActivity(intentMesOut);
                    }
                    else if (LoginActivity.update == UpdateEnum.DOWNGRADE)
                    {
                        Intent intentMesOut = new Intent(this, typeof(ShowUninstallNote));
                        // If the update app is not installed, this throws
                        // UpdateAppNotFoundException, which the first catch handles, so the
                        // process keeps running.
                        StartUpdateApp();
                        FinishAffinity();
                        System.Environment.Exit(0);
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(BrowserActivity));
                        // Marks the session active so a later OnResume returns to the browser.
                        isActiveSession = true;
                        StartActivity(intent);
                    }
                }
                else
                {
                    Intent intent = new Intent(this, typeof(BrowserActivity));
                    isActiveSession = true;
                    StartActivity(intent);
                }
            }
            catch (UpdateAppNotFoundException ex)
            {
                Droid.Utils.DialogHelper.ShowErrorDialog(ex.Message);
                FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
            }
            catch (Exception ex)
            {
                Droid.Utils.DialogHelper.ShowErrorDialog(ex.Message);
                FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
            }
            finally
            {
                // Runs on every path, so the dialog never stays open and the progress handler
                // never leaks.
                Droid.App.Current.Mobility.OperationProgress -= Mobility_OperationProgress;
                Droid.Utils.DialogHelper.HideProgress();
            }
        }

        /// <summary>
        /// Looks up the launch intent of the separate update package. The intent is null when that
        /// package is not installed, which becomes an exception whose message Login shows. The
        /// extra "app_name" is set before launching.
        /// </summary>
        private void StartUpdateApp()
        {
            Intent updateIntent = null;
            updateIntent = PackageManager.GetLaunchIntentForPackage("Wellanor.Mobile.Android.UpdateApp");
            if (updateIntent == null)
                throw new UpdateAppNotFoundException("Bitte installieren Sie die 'Downgrade'-App (www.updates.example)");


            if (!String.IsNullOrEmpty(appName))
            { 
                updateIntent.PutExtra("app_name", appName);
            }
            else
            { 
                updateIntent.PutExtra("app_name", "ERROR");
            }
            
            

            StartActivity(updateIntent);
        }

        /// <summary>
        /// Records the installed versionName first, then downloads res.AppxUrl to
        /// Downloads/mobilityUpdate.apk with WebClient. A completed download sets UPDATE, and a
        /// failed one is swallowed and leaves the state unchanged. If Helpers.CheckVersion then
        /// returns true for the installed version and res.Id, DOWNGRADE overrides either outcome.
        /// </summary>
        private async Task DownloadUpdate(CheckUpdateResponse res)
        {
            // Versionsabfrage
            var installedVersion = PackageManager.GetPackageInfo(PackageName, (Android.Content.PM.PackageInfoFlags)0).VersionName;

            Droid.Utils.DialogHelper.UpdateProgress($"Update wird heruntergeladen... bitte warten");
            WebClient htmlDownloader = new WebClient();
            htmlDownloader.DownloadDataCompleted += (s, e) =>
            {
                string errMsg1 = e.Error.Message;


                var dataResult = e.Result;
                var baseDir1 = Android.OS.Environment.ExternalStorageDirectory + "/download/";
                var date = DateTime.Now;
                var centuryBegin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long elapsedTicks = (long)(date - centuryBegin).TotalMilliseconds;

                long TwoHours = 2 * 60 * 60 * 1000;

                elapsedTicks -= TwoHours;

                long CurrentDateTime = DateTime.Now.Ticks;

                _notificationManager = GetSystemService(NotificationService) as NotificationManager;

                if (_notificationManager == null)
                {
                    throw new Exception("couldn't get a reference to the notification service");
                }

                Android.App.Notification notification = new Android.App.Notification(Resource.Drawable.icon, "Updates", elapsedTicks);
                notification.Flags = NotificationFlags.AutoCancel;
                notification.Flags = NotificationFlags.OngoingEvent;

                Intent notificationIntent = new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/download/" + "FileName.apk")), "application/vnd.android.package-archive");

                // PendingIntent is used when you will pass the intent to someone else 
                // and want them to be able to use our application permissions to fire it
                notificationIntent.AddFlags(ActivityFlags.NewTask);

                var pendingIntent = PendingIntent.GetActivity(this, 0, notificationIntent, 0);

                Android.App.Notification.Builder builder = new Android.App.Notification.Builder(this);

                notification.SetLatestEventInfo(this,
                        "Update Complete", "Click to Install",
                       pendingIntent);


                _notificationManager.Notify(666, notification);

                System.IO.File.WriteAllBytes(Android.OS.Environment.ExternalStorageDirectory + "/download/", dataResult);

            };

            Uri address = new Uri(res.AppxUrl);

            htmlDownloader.DownloadProgressChanged += DownloadProgressCallback;
            // Target path for the download; ShowNote and InstallPackage read the same file name
            // from the same folder.
            var apkFilePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/mobilityUpdate.apk";

            Android.App.Admin.DevicePolicyManager devicePolicyManager = GetSystemService(DevicePolicyService) as Android.App.Admin.DevicePolicyManager;
            ComponentName adminName = ComponentName;

            // Removes this app's device-owner status when it holds it. This runs on every update
            // download, before the file is fetched.
            if (devicePolicyManager.IsDeviceOwnerApp(PackageName))
            {
                devicePolicyManager.ClearDeviceOwnerApp(PackageName);
            }

            // Resolves to the same file as apkFilePath, so any earlier package is deleted before
            // the new download writes it.
            Java.IO.File file = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + "/mobilityUpdate.apk");
            if (file.Exists()) file.Delete();

            try
            {
                await htmlDownloader.DownloadFileTaskAsync(address, apkFilePath);
                // Reached only when DownloadFileTaskAsync completes without an exception.
                update = UpdateEnum.UPDATE;
            }
            catch (Exception)
            {

            }

            if (Droid.Utils.Helpers.CheckVersion(installedVersion, res.Id))
            {
                update = UpdateEnum.DOWNGRADE;
            }
        }

        /// <summary>
        /// Ignores the passed stream and package name. It opens Downloads/mobilityUpdate.apk,
        /// creates a full-install PackageInstaller session for a fixed package name, streams the
        /// file into it and commits. If the file is absent, FirstOrDefault gives null and reading
        /// FullName throws.
        /// </summary>
        public void InstallPackage(Context context, Java.IO.InputStream input, string packageName, string path)
        {
            // infos: https://stackoverflow.com/questions/5087888/installing-android-market-app-programmatically-using-silent-install/5269617#5269617

            Java.IO.File mPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads); //specifies an absolute path

            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(mPath.Path);
            System.IO.FileInfo[] rgFiles = di.GetFiles();
            var lastversion = rgFiles.FirstOrDefault(a => a.Name.Equals("mobilityUpdate.apk"));
            string fileNameupdate = lastversion.FullName;

            Java.IO.File file = new Java.IO.File(fileNameupdate);

            Java.IO.InputStream inp = new Java.IO.FileInputStream(file);

            input = inp;

            PackageInstaller pi = context.PackageManager.PackageInstaller;

            PackageInstaller.SessionParams sessionParams = new PackageInstaller.SessionParams(PackageInstallMode.FullInstall);
            packageName = "Wellanor.Mobile.Android";
            sessionParams.SetAppPackageName(packageName);
            // The session id also becomes the request code of the status PendingIntent below, so
            // each session gets its own broadcast.
            int CURRENT_SESSION_ID = pi.CreateSession(sessionParams);

            PackageInstaller.Session session = pi.OpenSession(CURRENT_SESSION_ID);

            // write to package in session
            System.IO.Stream packageInSession = session.OpenWrite("COSU", 0, -1);


            byte[] buffer = new byte[1024 * 64];
            int len;

            // Java Read returns -1 at end of stream. A 150 KiB file is written as chunks of 64, 64
            // and 22 KiB.
            while ((len = input.Read(buffer)) != -1)
            {
                packageInSession.Write(buffer, 0, len);
            }

            // Flushes the written bytes to storage before the streams close and the session is
            // committed.
            session.Fsync(packageInSession);

            input.Close();
            packageInSession.Close();

            input.Dispose();
            packageInSession.Dispose();

            System.GC.Collect();


            // get IntentSender
            Android.Content.Intent intent_ = new Android.Content.Intent("android.intent.action.MAIN");
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, CURRENT_SESSION_ID, intent_, 0);
            Android.Content.IntentSender statusReceiver = pendingIntent.IntentSender;
            // Commit hands the session to the system; the install result arrives as a broadcast
            // through the IntentSender.
            session.Commit(statusReceiver);
        }

        /// <summary>
        /// Returns the last part of the URL's local path, so a path ending in /pkg/app.apk gives
        /// "app.apk". A relative or malformed string makes the Uri constructor throw.
        /// </summary>
        private string GetFileName(string hreflink)
        {
            Uri uri = new Uri(hreflink);

            string filename = System.IO.Path.GetFileName(uri.LocalPath);
            return filename;
        }

        static void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            var totalBytesToDownload = Convert.ToInt32(e.TotalBytesToReceive.ToString());
            var totalBytesReceived = Convert.ToInt32(e.BytesReceived.ToString());
            var progressPercentage = Convert.ToInt32(e.ProgressPercentage.ToString());
        }

        /// <summary>
        /// Asks for installed applications with metadata and records each package name in the
        /// packageName field before returning the full list.
        /// </summary>
        public IList<ApplicationInfo> GetInstalledApplicationsList(PackageManager pm)
        {
            IList<ApplicationInfo> appList =
                pm.GetInstalledApplications(PackageInfoFlags.MetaData);
            foreach (ApplicationInfo app in appList)
            {
                packageName.Add(app.PackageName);
            }
            return appList;
        }

        /// <summary>
        /// Lets other code end the session so OnResume stops forwarding to BrowserActivity.
        /// </summary>
        public static void SetSessionState(bool isActive)
        {
            isActiveSession = isActive;
        }

        /// <summary>
        /// Subscribed only while Login runs; it mirrors Mobility progress text into the open
        /// progress dialog.
        /// </summary>
        private void Mobility_OperationProgress(object sender, OperationProgressEventArgs e)
        {
            Droid.Utils.DialogHelper.UpdateProgress(e.ProgressMessage);
        }

        /// <summary>
        /// ActiveNetworkInfo is null when no network is active, which yields false without calling
        /// IsConnected.
        /// </summary>
        public bool IsOnline()
        {
            var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService(ConnectivityService);
            return connectivityManager.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
        }

        /// <summary>
        /// Turns a camera scan into a synthetic "KAMERA" barcode and routes it through
        /// OnBarcodeReceived, so camera and hardware scans share the same handling. A cancelled
        /// scan yields null or empty text and does nothing.
        /// </summary>
        private async void LoginByCam_Click(object sender, EventArgs e)
        {
            try
            {
                var code = await ScanLoginCode();
                if (string.IsNullOrEmpty(code))
                    return;


                var eventArgs = new UI.Barcodes.BarcodeEventArgs();
                var barcode = new UI.Barcodes.Barcode();
                barcode.Format = "KAMERA";
                barcode.Text = code;
                eventArgs.Barcode = barcode;
                OnBarcodeReceived(this, eventArgs);
            }
            catch (Exception ex)
            {
                Droid.Utils.DialogHelper.ShowErrorDialog(ex.Message);
            }

        }

        /// <summary>
        /// Initialize must run with the application before a scanner is created. The continuation
        /// copies the scanned text, or null on cancel, into the TaskCompletionSource. If Scan
        /// faults, reading t.Result throws, the awaited continuation rethrows, and the catch stores
        /// the exception so the caller's await throws it.
        /// </summary>
        private async Task<string> ScanLoginCode()
        {
            var scanResult = new TaskCompletionSource<string>();
            ZXing.Mobile.MobileBarcodeScanner.Initialize(App);

            try
            {
                var scanner = new ZXing.Mobile.MobileBarcodeScanner()
                {
                    UseCustomOverlay = false,
                    TopText = "Kamera auf den Anmeldecode richten",
                    BottomText = "Die Anmeldung erfolgt automatisch",
                    CancelButtonText = "Abbruch",
                    FlashButtonText = "Licht"
                };

                await scanner.Scan().ContinueWith(t =>
                {
                    scanResult.TrySetResult(t?.Result?.Text);
                });
            }
            catch (Exception ex)
            {
                scanResult.TrySetException(ex);
            }

            return await scanResult.Task;
        }

        /// <summary>
        /// Same field rules as the QR branch, but FromData runs outside the try. A malformed code
        /// therefore throws to the caller, and the try only guards posting to the UI thread.
        /// </summary>
        private void DecodeLoginScan(string data)
        {
            var login = QrCodeLogin.FromData(data);

            try
            {
                RunOnUiThread(() =>
                {
                    FindViewById<TextView>(Resource.Id.txvLoginServer).Text = login.Server;

                    if (!string.IsNullOrEmpty(login.Username))
                    {
                        FindViewById<TextView>(Resource.Id.txvLoginName).Text = login.Username;
                        FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = login.UsernameHash;
                    }
                    else if (login.ClearUsername)
                    {
                        FindViewById<TextView>(Resource.Id.txvLoginName).Text = null;
                        FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                    }

                    if (!string.IsNullOrEmpty(login.Identification))
                    {
                        FindViewById<TextView>(Resource.Id.txvLoginID).Text = login.Identification;
                        FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = login.IdentificationHash;
                    }
                    else if (login.ClearIdentification)
                    {
                        FindViewById<TextView>(Resource.Id.txvLoginID).Text = null;
                        FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                    }
                });
            }
            catch (Exception)
            {
            }

            // As in the QR branch, the handler is re-added once before an automatic login, and the
            // hash fields are cleared after it.
            if (login?.Login ?? false)
            {
                RunOnUiThread(async () =>
                {
                    var manager = App.Container.Resolve<UI.Barcodes.IBarcodeManager>();
                    manager.OnBarcodeReceived -= OnBarcodeReceived;
                    manager.OnBarcodeReceived += OnBarcodeReceived;
                    await Login();
                    FindViewById<TextView>(Resource.Id.txvLoginNameHash).Text = null;
                    FindViewById<TextView>(Resource.Id.txvLoginIDPass).Text = null;
                });
            }
        }

        /// <summary>
        /// Because the activity declares these configuration changes, rotation lands here and only
        /// the base handling runs; the view keeps its field contents.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }
    }

    /// <summary>
    /// Shows an update prompt. Confirming starts the system installer on the package that
    /// LoginActivity.DownloadUpdate saved.
    /// </summary>
    [Activity(Label = "wellanor movatix")]
    public class ShowNote : BaseActivity
    {
        private BroadcastReceiver receiver;
        private long enqueue;
        private DownloadManager dm;
        private bool isDeleted;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AlertDialog.Builder messageAlert = new AlertDialog.Builder(this);
            messageAlert.SetTitle("Update");
            messageAlert.SetIcon(Resource.Drawable.icon);
            messageAlert.SetMessage("Es ist eine neue Version verfügbar.");
            messageAlert.SetPositiveButton("Installieren", (senderAlert, args) =>
            {
                Toast.MakeText(this, "App Downloading...Please Wait", ToastLength.Short).Show();

                dm = (DownloadManager)GetSystemService(DownloadService);
                Java.IO.File mPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads); //specifies an absolute path

                FirstTimeInstall();
            });
            messageAlert.Show();
        }

        private void FirstTimeInstall()
        {
            DownloadAndInstall();
        }

        private void DownloadAndInstall()
        {
            Intent install = new Intent(Intent.ActionView);
            var updatefile = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/mobilityUpdate.apk";
            install.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(updatefile)), "application/vnd.android.package-archive");
            StartActivity(install);

            Toast.MakeText(ApplicationContext, "App Installing", ToastLength.Long).Show();
        }

        /// <summary>
        /// Starts the installer only when isDeleted is true; otherwise it shows an error toast.
        /// </summary>
        private void DeleteAndInstall()
        {
            if (isDeleted)
            {
                DownloadAndInstall();
            }
            else
            {
                Toast.MakeText(ApplicationContext, "Error in Updating...Please try Later", ToastLength.Long).Show();
            }
        }
    }
}
