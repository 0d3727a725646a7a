/*
 * Shows a one-button dialog on top of the base activity's startup. When the button is pressed, it
 * gets the download service and the public downloads directory, then goes through FirstTimeInstall
 * to DownloadAndInstall. That method starts the system uninstall prompt for this app's own
 * package. The names of all installed applications are collected into packageName when the
 * activity is created.
 */
using System.Collections;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Wellanor.Mobile.UI.Logging;
using Unity;

namespace Wellanor.Mobile.Droid.Activities
{
    [Activity(Label = "wellanor movatix")]
    public class ShowUninstallNote : BaseActivity
    {
        private BroadcastReceiver receiver;
        private long enqueue;
        private Android.App.DownloadManager dm;
        private bool isDeleted;
        private TextView _textMessage;
        private Android.App.ProgressDialog progressDialog;
        private PackageManager pkgManager;
        private IList<ApplicationInfo> packages;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The dialog has only a positive button, so it can only be dismissed or confirmed.
            var builder = new AlertDialog.Builder(this);
            pkgManager = ApplicationContext.PackageManager;
            packages = GetInstalledApplicationsList(pkgManager);
            builder.SetTitle("Downgrade");
            builder.SetIcon(Resource.Drawable.wellanor32);
            builder.SetMessage("Latest Version is Available. Click on OK to update");
            builder.SetPositiveButton("Downgraden", (senderAlert, args) =>
            {
                Toast.MakeText(this, "App Downloading...Please Wait", ToastLength.Short).Show();
                dm = (Android.App.DownloadManager)GetSystemService(Context.DownloadService);

                Java.IO.File downloadDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
                FirstTimeInstall();
            });
            builder.Show();
        }

        public IList<ApplicationInfo> GetInstalledApplicationsList(PackageManager pm)
        {
            // Each call appends every installed package name to the packageName list, so repeated
            // calls add the same names again. The field is initialized when the object is built,
            // before OnCreate runs this.
            var AppInfo = pm.GetInstalledApplications(PackageInfoFlags.MetaData);
            foreach (var info in AppInfo)
            {
                packageName.Add(info.PackageName);
            }
            return AppInfo;
        }

        private void FirstTimeInstall()
        {
            DownloadAndInstall();
        }

        ArrayList packageName = new ArrayList();
        private void DownloadAndInstall()
        {
            Android.Content.PM.PackageInfo packageInfo = PackageManager.GetPackageInfo(PackageName, 0);

            string dataDir = packageInfo.ApplicationInfo.DataDir;
            // ActionDelete with a "package:" URI for this app's own package name asks the system
            // to uninstall this app, and the user has to confirm it. NewTask starts the prompt in
            // its own task.
            Intent intent = new Intent(Intent.ActionDelete);
            intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
            intent.SetFlags(ActivityFlags.NewTask);
            StartActivity(intent);
        }

    }
}
