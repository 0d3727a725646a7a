/*
 * Drives an external NFC app on Android for lock operations and turns its reply into SecLockData.
 * Each public operation lists the launcher activities on the device. All except Register pass that
 * list, the lock data and a command name to StartNFCApp; Register builds the same kind of intent
 * inline. The launch starts the entry whose task affinity matches a fixed identifier and awaits a
 * TaskCompletionSource kept in the nfcTask field. OnActivityResult completes that source with a
 * string from the returned extras, which Helpers.ConvertStringToSecLockData parses.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Java.Io;
using Java.Lang;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Droid.Utils;
using Wellanor.Mobile.UI.SecLock;
using Xamarin.Forms;
using static Android.App.ActionBar;
using static Android.Provider.Settings;

namespace Wellanor.Mobile.Droid.SecLock
{
    /// <summary>
    /// Command names sent to the NFC app: callers pass them via ToString, so Pickup becomes the
    /// string "Pickup", and StartNFCApp compares against those same strings to decide whether a
    /// TransactionId is added.
    /// </summary>
    public enum NFCCommand
    {
        Register,
        Identify,
        Pickup,
        Submit,
        CorrectPickup,
        CorrectSubmission
    }

    /// <summary>
    /// Each operation waits for the NFC app's reply before returning, so callers get a SecLockData
    /// only after the external activity finishes.
    /// </summary>
    public class DroidSecLockManager : ISecLockManager
    {
        /// <summary>
        /// Uses an as-cast, so this is null when the current activity is anything other than a
        /// BrowserActivity.
        /// </summary>
        private BrowserActivity CurrentActivity
        {
            get
            {
                return App.Current.CurrentActivity as BrowserActivity;
            }
        }

        /// <summary>
        /// Null when CurrentActivity is null; the alerts in CorrectPickup and Register call
        /// EvaluateJavascript on it.
        /// </summary>
        private Android.Webkit.WebView View
        {
            get
            {
                return CurrentActivity?.View;
            }
        }

        /// <summary>
        /// Sends only the general lock data, with command CorrectPickup and force false;
        /// StartNFCApp adds a fresh TransactionId for this command. The parsed Id is then shown in
        /// a WebView alert posted to the UI thread, where Android requires WebView calls to run.
        /// </summary>
        public async Task<SecLockData> CorrectPickup(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo)
        {
            SecLockData lockData = null;
            // An ACTION_MAIN plus CATEGORY_LAUNCHER query yields the launchable activities, which
            // are then scanned for the NFC app's entry by task affinity.
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, null, null);

            var resultOpretion = await StartNFCApp(secLockEvArgs, null, pkgAppsList, NFCCommand.CorrectPickup.ToString(), false);
            result = resultOpretion;
            lockData = Helpers.ConvertStringToSecLockData(result);

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // SerializeObject turns the Id text into a quoted, escaped JavaScript string
                // literal; for Id 42 the script becomes alert("42").
                View.EvaluateJavascript("alert(" + JsonConvert.SerializeObject("" + lockData.Id) + ")", null);
            });
            return lockData;
        }

        /// <summary>
        /// Same flow as CorrectPickup with command CorrectSubmission, but with no alert; the parsed
        /// result is returned directly.
        /// </summary>
        public async Task<SecLockData> CorrectSubmission(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo)
        {
            SecLockData lockData = null;
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, null, null);

            var resultOpretion = await StartNFCApp(secLockEvArgs, null, pkgAppsList, NFCCommand.CorrectSubmission.ToString(), false);
            result = resultOpretion;
            lockData = Helpers.ConvertStringToSecLockData(result);

            return lockData;
        }

        /// <summary>
        /// Identify carries only general lock data and no employee number; "Identify" is not in
        /// StartNFCApp's transaction list, so no TransactionId extra is sent.
        /// </summary>
        public async Task<SecLockData> Identify(byte[] generalLockData)
        {
            SecLockData lockData = null;
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, null, null);

            var resultOpretion = await StartNFCApp(secLockEvArgs, null, pkgAppsList, NFCCommand.Identify.ToString(), false);
            result = resultOpretion;
            lockData = Helpers.ConvertStringToSecLockData(result);
            return lockData;
        }

        /// <summary>
        /// Pickup is the only operation that passes the caller's force flag on as the ForcePickup
        /// extra. For example, force true yields extras Command="Pickup", ForcePickup=true and a
        /// new TransactionId.
        /// </summary>
        public async Task<SecLockData> Pickup(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] orderLockData, string employeeNo, bool force)
        {
            SecLockData lockData = null;
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, equipmentLockData, null);

            var resultOpretion = await StartNFCApp(secLockEvArgs, employeeNo, pkgAppsList, NFCCommand.Pickup.ToString(), force);
            result = resultOpretion;
            lockData = Helpers.ConvertStringToSecLockData(result);
            return lockData;
        }

        /// <summary>
        /// Builds its intent inline rather than through StartNFCApp. AppTitle is "Test",
        /// ForcePickup is always false and no TransactionId is added. LocationLockData is sent as
        /// an empty string rather than a byte array.
        /// </summary>
        public async Task<SecLockData> Register(byte[] generalLockData, List<byte[]> equipmentLockData, string employeeNo)
        {
            SecLockData lockData = null;
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, equipmentLockData, null);

            // Each launcher entry whose task affinity matches is launched and awaited in turn, so
            // result holds the last reply. It stays " " if no entry matches.
            foreach (var pkg in pkgAppsList)
            {
                if (pkg.ActivityInfo != null && pkg.ActivityInfo.TaskAffinity != null)
                {
                    if (pkg.ActivityInfo.TaskAffinity.Equals("eu.fmtec.nfc"))
                    {
                        // The matched task affinity is used as the package name for the launch
                        // intent.
                        Intent launchIntent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(pkg.ActivityInfo.TaskAffinity);
                        launchIntent.PutExtra("CallerAppPackageName", this.CurrentActivity.Application.PackageName);
                        launchIntent.PutExtra("CallerAppResourceId", Resource.Drawable.movatix);
                        launchIntent.PutExtra("Language", "de");
                        launchIntent.PutExtra("AppTitle", "Test");
                        launchIntent.PutExtra("Color", "033769");
                        launchIntent.PutExtra("Command", "Register");
                        launchIntent.PutExtra("SiteNo", "ROSENHEIM");
                        launchIntent.PutExtra("TextColor", "033769");
                        launchIntent.PutExtra("ButtonsColor", "033769");
                        launchIntent.PutExtra("EmployeeNo", employeeNo);
                        // The list of byte arrays is sent as JSON text, while GeneralLockData is
                        // put as a raw byte array.
                        launchIntent.PutExtra("EquipmentLockData", JsonConvert.SerializeObject(secLockEvArgs.EqipmentLockData));
                        launchIntent.PutExtra("LocationLockData", "");
                        launchIntent.PutExtra("GeneralLockData", secLockEvArgs.GeneralLockData);
                        launchIntent.PutExtra("ForcePickup", false);
                        launchIntent.SetFlags(ActivityFlags.PreviousIsTop);

                        // A new completion source is stored before launching, so OnActivityResult
                        // completes the one this call awaits.
                        nfcTask = new TaskCompletionSource<string>();

                        // Request code 11 must match the check in OnActivityResult; with any other
                        // code the callback completes the task with an empty string.
                        this.CurrentActivity.StartActivity(launchIntent, 11, OnActivityResult);

                        var resultOpretion = await nfcTask.Task;
                        result = resultOpretion;
                    }
                }
            }
            // The raw reply string, or " " when nothing was launched, is converted as-is.
            lockData = Helpers.ConvertStringToSecLockData(result);
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                View.EvaluateJavascript("alert(" + JsonConvert.SerializeObject("" + lockData.Id) + ")", null);
            });
            return lockData;
        }

        /// <summary>
        /// Submit passes general, equipment and order lock data plus the employee number, with
        /// force false.
        /// </summary>
        public async Task<SecLockData> Submit(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] orderLockData, string employeeNo)
        {
            SecLockData lockData = null;
            Intent intent = new Intent(Intent.ActionMain, null);
            intent.AddCategory(Intent.CategoryLauncher);
            List<ResolveInfo> pkgAppsList = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).ToList();
            string result = " ";

            SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData, equipmentLockData, orderLockData);

            var resultOpretion = await StartNFCApp(secLockEvArgs, employeeNo, pkgAppsList, NFCCommand.Submit.ToString(), false);
            result = resultOpretion;
            lockData = Helpers.ConvertStringToSecLockData(result);
            return lockData;
        }

        /// <summary>
        /// Launches the NFC app's launcher entry with caller details, display settings, the command
        /// and the lock data as extras, then awaits the string that OnActivityResult delivers.
        /// Returns "" when no entry's task affinity matches.
        /// </summary>
        private async Task<string> StartNFCApp(SecLockEventArgs secLockEventArgs, string employeeNo, List<ResolveInfo> pkgAppsList, string command, bool force)
        {
            string result = "";
            byte[] locLockData = secLockEventArgs.LocationLockData != null ? secLockEventArgs.LocationLockData : new byte[] { };
            byte[] genLockData = secLockEventArgs.GeneralLockData != null ? secLockEventArgs.GeneralLockData : new byte[] { };
            List<byte[]> eqLockData = secLockEventArgs.EqipmentLockData != null ? secLockEventArgs.EqipmentLockData : new List<byte[]>();
            // A null employee number is sent as an empty string.
            string employee = employeeNo != null ? employeeNo : "";

            foreach (var pkg in pkgAppsList)
            {
                if (pkg.ActivityInfo != null && pkg.ActivityInfo.TaskAffinity != null)
                {
                    if (pkg.ActivityInfo.TaskAffinity.Equals("eu.fmtec.nfc"))
                    {
                        Intent launchIntent = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(pkg.ActivityInfo.TaskAffinity);
                        launchIntent.PutExtra("CallerAppPackageName", this.CurrentActivity.Application.PackageName);
                        launchIntent.PutExtra("CallerAppResourceId", Resource.Drawable.movatix);
                        launchIntent.PutExtra("Language", "de");
                        launchIntent.PutExtra("AppTitle", "movatix");
                        launchIntent.PutExtra("Color", "033769");
                        launchIntent.PutExtra("Command", command);
                        launchIntent.PutExtra("SiteNo", "ROSENHEIM");
                        launchIntent.PutExtra("TextColor", "033769");
                        launchIntent.PutExtra("ButtonsColor", "033769");
                        launchIntent.PutExtra("EmployeeNo", employee);
                        launchIntent.PutExtra("LocationLockData", secLockEventArgs.LocationLockData);
                        launchIntent.PutExtra("GeneralLockData", secLockEventArgs.GeneralLockData);
                        launchIntent.PutExtra("EquipmentLockData", JsonConvert.SerializeObject(secLockEventArgs.EqipmentLockData));

                        // Only the four transaction commands get a TransactionId. Each launch
                        // creates a new GUID, so repeating a Pickup sends a different id every
                        // time.
                        if (command.Equals("Pickup") || command.Equals("Submit")
                           || command.Equals("CorrectPickup") || command.Equals("CorrectSubmission"))
                        {
                            launchIntent.PutExtra("TransactionId", Guid.NewGuid().ToString());
                        }

                        launchIntent.PutExtra("ForcePickup", force);
                        launchIntent.SetFlags(ActivityFlags.PreviousIsTop);

                        nfcTask = new TaskCompletionSource<string>();

                        CurrentActivity.StartActivity(launchIntent, 11, OnActivityResult);

                        // Suspends until OnActivityResult completes nfcTask; nothing else in this
                        // class completes it, so the wait lasts as long as the external activity.
                        var resultOpretion = await nfcTask.Task;
                        result = resultOpretion;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Holds the completion source for the launch being awaited; each launch replaces it, and
        /// OnActivityResult completes whichever one it holds at that moment.
        /// </summary>
        private TaskCompletionSource<string> nfcTask;

        /// <summary>
        /// Turns the returned intent into the reply string. A null intent gives "". Otherwise str
        /// takes the ToString of the value under each extras key in turn, so with several keys the
        /// last enumerated value wins.
        /// </summary>
        protected void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            string str = "";

            if (requestCode == 11)
            {
                if (data == null)
                {
                    // SetResult completes the task here, so the TrySetResult at the end does
                    // nothing in this branch.
                    nfcTask.SetResult("");
                }
                else
                {
                    var extras = data.Extras;

                    if (extras != null)
                    {
                        // No key name is checked; the reply is taken from whatever extras the app
                        // returns.
                        foreach (var key in extras.KeySet())
                        {
                            var textOrigFromFmtec = key;
                            var valueObject = extras.Get(textOrigFromFmtec);
                            str = valueObject.ToString();
                        }
                    }
                }
            }
            // TrySetResult is used so that a task already completed in the null-data branch is not
            // completed twice; for a request code other than 11 it completes with "".
            nfcTask.TrySetResult(str);
        }
    }
}
