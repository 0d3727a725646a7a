/*
 * Carries lock operations to an external NFC app and brings the answer back. Each public operation
 * wraps its lock data in a SecLockEventArgs and calls StartNFCApp, which builds a launch intent
 * carrying a compressed JSON payload from GetCompressedJsonData, starts it through the current
 * activity with request code 10, and awaits nfcTask. OnActivityResult completes that task with a
 * string taken from the returned extras. The operation then base64-decodes that string, turns it
 * into SecLockData and shows an alert when the low-battery flag is set. nfcTask and
 * _sharedJsonFilePath are shared by all calls, so only one request can be pending at a time: a new
 * call replaces nfcTask before an earlier result arrives. CreateJson writes the same payload to a
 * file and records its path.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Honeywell.AIDC.CrossPlatform;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading.Tasks;
using static Android.OS.Environment;
using static Wellanor.Mobile.Droid.Utils.Helpers;

using Wellanor.Mobile.UI.SecLock;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.UI.Utils;
using Model = Wellanor.Mobile.Model;

namespace Wellanor.Jedi.Mobile.Droid.NFC
{
    public class DroidSecLockManager : ISecLockManager, INFCManager
    {
        /// <summary>
        /// Replaced by every StartNFCApp call and completed by OnActivityResult; the pending
        /// operation awaits it.
        /// </summary>
        TaskCompletionSource<string> nfcTask;
        TaskCompletionSource<string> nfcExceptionTask;
        /// <summary>
        /// Assigned only in CreateJson; OnActivityResult deletes the file at this path after a
        /// request-code-10 result.
        /// </summary>
        string _sharedJsonFilePath;
        /// <summary>
        /// Looked up on every use, so it follows whichever activity App currently records; it must
        /// be non-null when a request starts and when a result arrives.
        /// </summary>
        BaseActivity CurrentActivity => Wellanor.Mobile.Droid.App.Current.CurrentActivity;

        /// <summary>
        /// id ends up as the unsigned SlId of the payload; a non-numeric id such as "abc" becomes
        /// 0.
        /// </summary>
        public async Task<SecLockData> CorrectPickup(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, null, orderLockData);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.CorrectPickup, false, null, _sharedJsonFilePath, id);
            result = callback;

            // An empty answer, from a cancel or a missing NFC app, decodes to an empty array. An
            // answer with Exception:'…' appended contains characters outside base64, so
            // FromBase64String throws FormatException.
            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            // Only the exact lowercase string "true" triggers the alert; "True" or "1" do not.
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                // The alert is shown on the current activity before the data is returned to the
                // caller.
                CurrentActivity.ShowAlertDialog();
            }

            return logs;
        }
        /// <summary>
        /// Same flow as CorrectPickup; only the command differs, and with it the resource id sent
        /// and the payload branch.
        /// </summary>
        public async Task<SecLockData> CorrectSubmission(string id, byte[] generalLockData, byte[] orderLockData, string employeeNo)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, null, orderLockData);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.CorrectSubmission, false, null, _sharedJsonFilePath, id);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();
            }

            return logs;
        }

        /// <summary>
        /// Sends no employee or site, so the payload falls back to employee "000" and site
        /// "00000000", and Identify takes none of the command-specific fields.
        /// </summary>
        public async Task<SecLockData> Identify(byte[] generalLockData)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, null, null);
            string callback = await StartNFCApp(secLockEventArgs, null, Model.Command.Identify, false, null, _sharedJsonFilePath, null);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();

            }


            return logs;
        }

        /// <summary>
        /// force becomes ForcePickup in the payload, and a null siteCode falls back to "00000000".
        /// </summary>
        public async Task<SecLockData> Pickup(byte[] generalLockData, List<byte[]> equipmentLockData, byte[] orderLockData, string employeeNo, bool force, string siteCode)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, equipmentLockData, orderLockData);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.Pickup, force, siteCode, _sharedJsonFilePath, null);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();
            }
            return logs;
        }

        /// <summary>
        /// siteNo is sent as the payload's site number.
        /// </summary>
        public async Task<SecLockData> UnregisterAsync(string siteNo, string employeeNo, byte[] generalLockData)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, null, null);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.Unregister, false, siteNo, _sharedJsonFilePath, null);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();
            }

            return logs;
        }

        /// <summary>
        /// For Register only the first equipment entry is sent, as hex; an empty list makes
        /// equipment[0] throw ArgumentOutOfRangeException.
        /// </summary>
        public async Task<SecLockData> Register(byte[] generalLockData, List<byte[]> equipmentLockData, string employeeNo, string siteCode)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, equipmentLockData, null);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.Register, false, siteCode, _sharedJsonFilePath, null);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();
            }
            return logs;
        }

        /// <summary>
        /// The whole equipment list is sent as a JSON array, together with the order data passed to
        /// SecLockEventArgs.
        /// </summary>
        public async Task<SecLockData> Submit(
            byte[] generalLockData,
            List<byte[]> equipmentLockData,
            byte[] orderLockData,
            string employeeNo)
        {
            SecLockData logs = null;
            string result = " ";

            SecLockEventArgs secLockEventArgs = new SecLockEventArgs(generalLockData, equipmentLockData, orderLockData);
            string callback = await StartNFCApp(secLockEventArgs, employeeNo, Model.Command.Submit, false, null, _sharedJsonFilePath, null);
            result = callback;

            byte[] byteData = Convert.FromBase64String(result);
          
            string serialized = CreateInstance(byteData);
            logs = serialized.ConvertStringToSecLockData(byteData);
            if (logs != null && !string.IsNullOrEmpty(logs.LowBattery) && logs.LowBattery.Equals("true"))
            {
                CurrentActivity.ShowAlertDialog();
            }

            return logs;
        }

        /// <summary>
        /// Launches the NFC app with request code 10 and suspends until OnActivityResult completes
        /// nfcTask; without the NFC app the answer is empty. state is not passed on, so
        /// REFRESH_LICENSE would always throw in GetCompressedJsonData.
        /// </summary>
        async Task<string> StartNFCApp(
            SecLockEventArgs secLockEventArgs,
            string employeeNo,
            Model.Command command,
            bool force,
            string siteCode,
            string sharedPreferencesName,
            string id,
            int state = -1)
        {
            string response = "";

            // Null when that package is not installed; then nothing is started and the answer is
            // empty, as after a cancel.
            Intent intent = Application.Context.PackageManager.GetLaunchIntentForPackage("eu.fmtec.nfc");
            if (intent == null)
            {
                return response;
            }

            intent.PutExtra("CallerAppPackageName", CurrentActivity.Application.PackageName);

            // Each command maps to a fixed CallerAppResourceId. Unregister, Register and any
            // command not listed all send the same value.
            switch (command)
            {
                case Model.Command.Identify:
                    intent.PutExtra("CallerAppResourceId", 2131165275);

                    break;
                case Model.Command.CorrectPickup:
                    intent.PutExtra("CallerAppResourceId", 2131165467);

                    break;
                case Model.Command.CorrectSubmission:
                    intent.PutExtra("CallerAppResourceId", 2131165468);

                    break;
                case Model.Command.Unregister:
                    intent.PutExtra("CallerAppResourceId", 2131165507);

                    break;
                case Model.Command.Register:
                    intent.PutExtra("CallerAppResourceId", 2131165507);

                    break;
                case Model.Command.Pickup:
                    intent.PutExtra("CallerAppResourceId", 2131165274);
                    break;
                case Model.Command.Submit:
                    intent.PutExtra("CallerAppResourceId", 2131165508);
                    break;
                default:
                    intent.PutExtra("CallerAppResourceId", 2131165507);

                    break;
            }

            // The payload is the compressed JSON bytes; they travel in the IntentData extra.
            byte[] data = GetCompressedJsonData(secLockEventArgs, employeeNo, command, force, siteCode, _sharedJsonFilePath, id);

            intent.PutExtra("IntentData", data);
            if (command.Equals("ForceRefreshLicense"))
            {
                intent.SetFlags(ActivityFlags.ClearTop);
            }
            else
            {
                intent.SetFlags(ActivityFlags.PreviousIsTop);
            }

            // A fresh source must exist before the activity starts, because OnActivityResult
            // completes whichever source the field holds at that moment.
            nfcTask = new TaskCompletionSource<string>();
            // Request code 10 marks a full NFC request in OnActivityResult, including deletion of
            // the shared JSON file.
            CurrentActivity.StartActivity(intent, 10, OnActivityResult);
            // Nothing here times out, so if no result ever arrives the calling operation stays
            // pending.
            var unser = await nfcTask.Task;

            response = unser;

            return response;
        }
        /// <summary>
        /// Any result that is not Canceled counts as success, and then only request codes 10 and 11
        /// read the extras. The result string is taken from the last extra in the bundle other
        /// than "Exception".
        /// </summary>
        protected void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            string result;
            string exception;
            // A cancel completes nfcTask with an empty string whatever the request code, and the
            // caller then gets the empty-answer path.
            if (resultCode == Android.App.Result.Canceled)
            {
                string comment = "";
                if (data != null)
                {
                    var extras = data.Extras;
                    if (extras != null)
                    {
                        foreach (string key in extras.KeySet())
                        {
                            // On cancel only the Exception extra is read; its text is appended to
                            // the toast.
                            if (key.Equals("Exception"))
                            {
                                var valueexc = extras.Get(key);
                                comment = valueexc.ToString();

                            }
                        }
                    }
                }


                // Shows "Abbruch" followed by the exception text, or by nothing when no such extra
                // came back.
                Toast.MakeText(CurrentActivity, "Abbruch " + comment, ToastLength.Long).Show();

                // Unlike the success branch, this SetResult has no surrounding catch.
                nfcTask.SetResult("");
            }
            else
            {
                result = "";
                exception = "";
                // Other request codes skip reading extras and complete below with an empty result.
                if (requestCode == 11 || requestCode == 10)
                {
                    if (data == null)
                    {
                        // Completes the source here; the SetResult further down then throws
                        // InvalidOperationException because the source is already completed, and
                        // the catch absorbs it.
                        nfcTask.SetResult("");
                    }
                    else
                    {
                        var extras = data.Extras;
                        if (extras != null)
                        {
                            foreach (string key in extras.KeySet())
                            {
                                if (key.Equals("Exception"))
                                {
                                    var valueexc = extras.Get(key);
                                    exception = valueexc.ToString();
                                    continue;
                                }

                                // Every other extra overwrites result, so the value of the last
                                // such key read wins.
                                string extkey = key;
                                var value = extras.Get(extkey);
                                result = value.ToString();
                                // Strips the first and last character of the value's text, e.g.
                                // "XABCY" becomes "ABC". A value of length 0 or 1 makes Remove
                                // throw ArgumentOutOfRangeException, which is not caught here.
                                result = result.Remove(0, 1);
                                result = result.Remove(result.Length - 1);
                            }
                        }
                        // Only request code 10 deletes the shared JSON file. A missing file is not
                        // an error for File.Delete, and any thrown failure, such as a null path,
                        // is swallowed.
                        if (requestCode == 10)
                        {
                            try
                            {
                                System.IO.File.Delete(_sharedJsonFilePath);
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }
                }
                // Absorbs the second completion on paths that already set nfcTask, as well as any
                // other failure from SetResult.
                try
                {
                    // When an Exception extra came back, it is appended after the result, e.g.
                    // "ABC" and "timeout" give ABCException:'timeout'.
                    if (!string.IsNullOrEmpty(exception))
                    {
                        nfcTask.SetResult(result + "Exception:'" + exception + "'");
                    }
                    else
                    {
                        nfcTask.SetResult(result);
                    }
                }
                catch (InvalidOperationException)
                {
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Builds a LargeIntent, serializes it with Json.NET and compresses the JSON text through
        /// the ToGzip helper at optimal level; StartNFCApp sends the resulting bytes.
        /// </summary>
        public byte[] GetCompressedJsonData(
            SecLockEventArgs secLockEventArgs,
            string employeeNo,
            Model.Command command,
            bool force,
            string siteCode,
            string sharedPreferencesName,
            string id,
            int state = -1)

        {
            // Null inputs become empty arrays or lists, and a missing employee or site becomes
            // "000" or "00000000", so these fields are never null in the payload.
            byte[] locationLockData = secLockEventArgs.LocationLockData != null ? secLockEventArgs.LocationLockData : new byte[0];
            byte[] generalLockData = secLockEventArgs.GeneralLockData != null ? secLockEventArgs.GeneralLockData : new byte[0];
            List<byte[]> equipment = secLockEventArgs.EqipmentLockData != null ? secLockEventArgs.EqipmentLockData : new List<byte[]>();
            string employeeNumber = employeeNo != null ? employeeNo : "000";
            string site = siteCode != null ? siteCode : "00000000";

            uint slId = 0;
            // A failed parse, including a null id, leaves slId at 0, e.g. "123" gives 123, while
            // "-5" and "abc" give 0.
            uint.TryParse(id, out slId);


            // The fixed presentation and client fields go into every payload.
            // BitConverter.ToString renders the general data as hyphen-separated hex, e.g. bytes
            // 0x01,0xAB give "01-AB", and an empty array gives "".
            var largeIntent = new Wellanor.Mobile.Model.LargeIntent
            {
                Command = command,
                SiteNo = site,
                EmployeeNo = employeeNumber,
                WriteAllowed = true,
                GeneralLockData = BitConverter.ToString(generalLockData),
                Language = "de",
                AppTitle = "JEDI",
                Color = "033769",
                TextColor = "FFFFFF",
                ButtonsColor = "033769",
                ClientName = "secolo"
            };
            // Commands not listed here, such as Identify, keep only the common fields set above.
            switch (command)
            {
                case Model.Command.Register:
                    // Only the first entry is sent, as hex; an empty list throws
                    // ArgumentOutOfRangeException.
                    largeIntent.EquipmentLockData = BitConverter.ToString(equipment[0]);
                    break;
                case Model.Command.Submit:
                case Model.Command.Unregister:
                case Model.Command.Pickup:
                case Model.Command.UnregisterSLId:
                case Model.Command.CorrectPickup:
                case Model.Command.CorrectSubmission:
                    // Json.NET writes each byte array in the list as a base64 string. Each call
                    // gets a new GUID, so every request carries its own transaction id.
                    largeIntent.EquipmentLockData = JsonConvert.SerializeObject(equipment);
                    largeIntent.LocationLockData = BitConverter.ToString(locationLockData);
                    largeIntent.TransactionId = Guid.NewGuid().ToString();
                    largeIntent.ForcePickup = force;
                    // SlId is set only for the two correction commands and UnregisterSLId; the
                    // other commands in this group leave the model's default.
                    if (command.Equals(Model.Command.CorrectSubmission) || command.Equals(Model.Command.CorrectPickup) || command.Equals(Model.Command.UnregisterSLId))
                    {
                        largeIntent.SlId = slId;

                    }
                    break;
                case Model.Command.ForceRefreshLicense:
                    // state must be 0 or more; the default of -1 throws.
                    if (state <= -1)
                    {
                        throw new ArgumentOutOfRangeException("No state selected!");
                    }
                    largeIntent.State = state;
                    break;


            }

            string serialized = JsonConvert.SerializeObject(largeIntent);
            var compressedByte = serialized.ToGzip(CompressionLevel.Optimal);

            return compressedByte;
        }

        /// <summary>
        /// Builds the same LargeIntent as GetCompressedJsonData but writes it uncompressed to a
        /// timestamped file under a Share folder on external storage. It stores that path in
        /// _sharedJsonFilePath, which OnActivityResult deletes after a request-code-10 result.
        /// </summary>
        void CreateJson(
            SecLockEventArgs secLockEventArgs,
            string employeeNo,
            Model.Command command,
            bool force,
            string siteCode,
            string sharedPreferencesName,
            string id,
            int state = -1)

        {

            byte[] locationLockData = secLockEventArgs.LocationLockData != null ? secLockEventArgs.LocationLockData : new byte[0];
            byte[] generalLockData = secLockEventArgs.GeneralLockData != null ? secLockEventArgs.GeneralLockData : new byte[0];
            List<byte[]> equipment = secLockEventArgs.EqipmentLockData != null ? secLockEventArgs.EqipmentLockData : new List<byte[]>();
            string employeeNumber = employeeNo != null ? employeeNo : "000";
            string site = siteCode != null ? siteCode : "00000000";

            uint slId = 0;
            uint.TryParse(id, out slId);


            var largeIntent = new Wellanor.Mobile.Model.LargeIntent
            {
                Command = command,
                SiteNo = site,
                EmployeeNo = employeeNumber,
                WriteAllowed = true,
                GeneralLockData = BitConverter.ToString(generalLockData),
                Language = "de",
                AppTitle = "JEDI",
                Color = "033769",
                TextColor = "FFFFFF",
                ButtonsColor = "033769",
                ClientName = "secolo"
            };
            switch (command)
            {
                case Model.Command.Register:
                    largeIntent.EquipmentLockData = BitConverter.ToString(equipment[0]);
                    break;
                case Model.Command.Submit:
                case Model.Command.Unregister:
                case Model.Command.Pickup:
                case Model.Command.UnregisterSLId:
                case Model.Command.CorrectPickup:
                case Model.Command.CorrectSubmission:
                    largeIntent.EquipmentLockData = JsonConvert.SerializeObject(equipment);
                    largeIntent.LocationLockData = BitConverter.ToString(locationLockData);
                    largeIntent.TransactionId = Guid.NewGuid().ToString();
                    largeIntent.ForcePickup = force;
                    if (command.Equals(Model.Command.CorrectSubmission) || command.Equals(Model.Command.CorrectPickup) || command.Equals(Model.Command.UnregisterSLId))
                    {
                        largeIntent.SlId = slId;

                    }
                    break;
                case Model.Command.ForceRefreshLicense:
                    if (state <= -1)
                    {
                        throw new ArgumentOutOfRangeException("No state selected!");
                    }
                    largeIntent.State = state;
                    break;


            }

            string storageDirectory = System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, "Share");
            // Creates the Share folder on first use; later calls find it and skip creation.
            if (!Directory.Exists(storageDirectory))
            {
                Directory.CreateDirectory(storageDirectory);
            }
            // hh is the 12-hour clock, so 14:05:07.123 ends the name in 020507123, just as
            // 02:05:07.123 does. The fff milliseconds keep names apart within one second.
            _sharedJsonFilePath = Path.Combine(storageDirectory, "largeintent_" + DateTime.Now.ToString("yyyyMMddhhmmssfff") + ".json");
            // WriteAllText replaces any existing file of the same name.
            File.WriteAllText(_sharedJsonFilePath, JsonConvert.SerializeObject(largeIntent));



        }

        public Task<string> CallNFC(string command)
        {
            // Every call throws NotSupportedException, so requests by command string cannot go
            // through this class.
            throw new NotSupportedException();
        }

    }
}
