/*
 * Connects a WebView-based browser activity to native device features. Each handler takes a
 * request from the shared UI layer, does the native work, and usually reports the outcome by
 * running a JavaScript snippet in the current page on the UI thread. Strings from callers, the
 * scanner, OCR, contacts or other apps that go inside quoted script literals are escaped with
 * JsString first. Handlers that wait for another app, as the NFC reads do, store a
 * TaskCompletionSource in a field and then launch an activity with a request code.
 * OnActivityResult later completes the source that matches that code. The activity, WebView and
 * client are looked up through App.Current on each access instead of being stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.App.Admin;
using Android.App.Usage;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.Nfc;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Plugin.ImageEdit;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Droid.Utils;
using Wellanor.Mobile.Droid.Web;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Barcodes;
using Wellanor.Mobile.UI.SecLock;
using Tesseract;
using Tesseract.Droid;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using Environment = Android.OS.Environment;
using Bundle = Android.OS.Bundle;
using File = Java.IO.File;


namespace Wellanor.Mobile.Droid.Action
{
    /// <summary>
    /// Android implementation of the UI layer's action interface. Its only state is the
    /// assets-deployment setting, the two pending NFC result sources and the wake lock; everything
    /// else is reached through App.Current at call time.
    /// </summary>
    public class DroidActionHandler : Wellanor.Mobile.UI.Action.IActionHandler
    {

        /// <summary>
        /// CopyAssets reads this setting. With OncePerVersion, an existing tessdata folder is
        /// refreshed only when the app's version name changes. With any other value, the bundled
        /// files are copied again on every call.
        /// </summary>
        private readonly AssetsDeployment _assetsDeployment;

        /// <summary>
        /// Pending result of the secure-lock test launch. It is created just before the activity is
        /// started with request code 11, and OnActivityResult completes it when that code comes
        /// back.
        /// </summary>
        private TaskCompletionSource<string> nfcTestTask;
        /// <summary>
        /// Pending result of ReadGeneralNFC. It pairs with request code 10 in the same way that the
        /// field above pairs with 11.
        /// </summary>
        private TaskCompletionSource<string> generalNFCTestTask;
        /// <summary>
        /// Screen wake lock held in a field so that a later OnWakeLock call can release the lock an
        /// earlier call acquired. It stays null until the first acquire.
        /// </summary>
        private Android.OS.PowerManager.WakeLock wl;


        /// <summary>
        /// Returns null when the current activity is not a BrowserActivity. View and ViewClient
        /// below pass that null on through the conditional access, so script calls then fail on a
        /// null WebView.
        /// </summary>
        private Wellanor.Mobile.Droid.Activities.BrowserActivity CurrentActivity
        {
            get { return App.Current.CurrentActivity as Wellanor.Mobile.Droid.Activities.BrowserActivity; }
        }

        private Android.Webkit.WebView View
        {
            get { return CurrentActivity?.View; }
        }

        private DroidWebViewClient ViewClient
        {
            get { return CurrentActivity?.ViewClient; }
        }

        /// <summary>
        /// Returns at once for a null barcode or empty text. Tabs, line feeds and carriage returns
        /// each become one space, so "AB\tCD\r\n" turns into "AB CD  ". The cleaned text is written
        /// back to the barcode object, so the caller sees it too. The beep and the page call run
        /// later on the UI thread, after this method has already returned.
        /// </summary>
        public Task OnBarcodeAction(Barcode barcode)
        {
            if (string.IsNullOrEmpty(barcode?.Text))
                return Task.CompletedTask;

            string text = System.Text.RegularExpressions.Regex.Replace(barcode.Text, @"\t|\n|\r", " ");
            barcode.Text = text;

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                try
                {
                    // An exception from the beep is swallowed, so a sound problem never stops the
                    // scanned text from reaching the page.
                    Feedback.Beep();
                }
                catch (Exception)
                {
                    // ignored
                }

                // Escaping keeps a quote or backslash in the scanned text from ending the
                // single-quoted argument of BarcodeReceived early.
                string escapedText = JsString(barcode.Text);
                View.EvaluateJavascript($"BarcodeReceived('{escapedText}');", null);
            });

            return Task.CompletedTask;
        }

        public Task OnEvalInjectionAction(string javascript)
        {
            // The script runs exactly as given, with no escaping. The caller must pass complete,
            // valid JavaScript.
            App.Current.CurrentActivity.RunOnUiThread(() => { View.EvaluateJavascript(javascript, null); });
            return Task.CompletedTask;
        }

        /// <summary>
        /// The counter is pasted into element ids as plain text: counter 3 targets 'img03' and
        /// 'containerImg3', and counter 12 targets 'img012'. The reference is escaped and set as
        /// the src of those elements.
        /// </summary>
        public Task OnGetPictureAction(string reference, string raw, string no, int pictureCounter)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                View.EvaluateJavascript("document.getElementById('img0" + pictureCounter + "').src ='" + JsString(reference) + "'",
                    null);
                // Counter 1 sets only the first image. Higher counters also make the matching
                // container visible and give it the same src.
                if (pictureCounter > 1)
                {
                    View.EvaluateJavascript("document.getElementById('containerImg" + pictureCounter +
                                            "').style.visibility='visible'", null);

                    View.EvaluateJavascript(
                        "document.getElementById('containerImg" + pictureCounter + "').src ='" + JsString(reference) + "'", null);
                }

                // Both values are joined with a comma inside one quoted argument, so
                // PictureReceived gets a single string such as '7,<raw>' and has to split it. This
                // call runs only when both no and raw are non-empty.
                if (!string.IsNullOrEmpty(no) && !string.IsNullOrEmpty(raw))
                {
                    View.EvaluateJavascript($"PictureReceived('{JsString(no)},{JsString(raw)}');", null);
                }
            });

            return Task.CompletedTask;
        }


        public Task OnGetPictureCounter(bool isValid, string type)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // Concatenating a C# bool gives "True" or "False", so validate receives the
                // strings 'True' or 'False' rather than JavaScript booleans.
                View.EvaluateJavascript("validate('" + isValid + "', '" + JsString(type) + "')", null);
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Decodes the base64 picture, converts it to monochrome and re-encodes it as JPEG at
        /// quality 80. The result is then shown as a data URI in the page element 'image'. The
        /// conversion is awaited synchronously through Result. Input that is not valid base64 makes
        /// Convert.FromBase64String throw before anything reaches the page.
        /// </summary>
        public Task OnGetOCRPictureAction(string reference)
        {
            var editablePicture = new byte[] { };
            using (var image = CrossImageEdit.Current.CreateImage((Convert.FromBase64String(reference))))
            {
                var editableImage = Task.Run(() => image.ToMonochrome().ToJpeg(80));
                editablePicture = editableImage.Result;
            }

            var result = "";
            if (result != null)
                result = "data:image/jpeg;base64," + System.Convert.ToBase64String(editablePicture);


            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                View.EvaluateJavascript($"document.getElementById('image').src ='{result}'", null);
            });

            return Task.CompletedTask;
        }

        public Task OnExitAction()
        {
            // Environment.Exit ends the process, so in practice the return statement after it is
            // never reached.
            System.Environment.Exit(0);
            return Task.CompletedTask;
        }

        public Task OnStartNaviAction13(double latitude, double longitude)
        {
            // Invariant formatting keeps a dot as the decimal separator. Latitude 48.1 and
            // longitude 11.5 give daddr=48.1,11.5; a German culture would produce 48,1,11,5 and
            // the coordinate pair would be ambiguous.
            string navigationUri = FormattableString.Invariant($"http://maps.google.com/maps?f=d&hl=en&daddr={latitude},{longitude}");

            Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse(navigationUri);
            Intent navigationIntent = new Intent(Intent.ActionView, gmmIntentUri);
            // The chooser lists every app that can view the URI and asks the user each time, even
            // when a default handler is set.
            Intent chooserIntent = Intent.CreateChooser(navigationIntent, "Select an application");
            App.Current.CurrentActivity.StartActivity(chooserIntent);
            return Task.CompletedTask;
        }

        public Task OnStartNaviActionWaze(double latitude, double longitude)
        {
            // An ActivityNotFoundException from the start is swallowed, so the call still
            // completes normally when no app takes the waze URI.
            try
            {
                Intent navigationIntent = new Intent(Intent.ActionView);
                navigationIntent.SetData(Android.Net.Uri.Parse(
                    string.Format(CultureInfo.InvariantCulture, "waze://?ll={0},{1}&navigate=yes", latitude,
                        longitude)));
                Intent chooserIntent = Intent.CreateChooser(navigationIntent, "Select an application");
                App.Current.CurrentActivity.StartActivity(chooserIntent);
            }
            catch (ActivityNotFoundException)
            {
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows a single-choice dialog of the apps that accept a google.navigation URI, then
        /// starts the chosen app with the coordinates in the form that app expects. The task
        /// completes as soon as the dialog is shown, before the user picks anything.
        /// </summary>
        public Task OnStartNaviAction(string name, double latitude, double longitude)
        {
            Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse(
                string.Format(CultureInfo.InvariantCulture, "google.navigation:q={0},{1}", latitude, longitude));

            var intent = new Intent(Intent.ActionView, gmmIntentUri);

            // MatchDefaultOnly keeps only activities in the default category. Those are the ones
            // an implicit ActionView intent can actually start.
            IList<ResolveInfo> resolveInfoList = Application.Context.PackageManager.QueryIntentActivities(intent,
                PackageInfoFlags.MatchDefaultOnly);

            
                var list = new ApplicationInfoAdapter(App.Current.CurrentActivity,
                resolveInfoList.Select(p => p.ActivityInfo).ToList());

            // The second, identical query only writes each package name to the console. The dialog
            // uses the adapter built from the first query.
            IList<ResolveInfo> resolveListInfo =
                Application.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            foreach (var list1 in resolveListInfo)
            {
                Console.WriteLine(list1.ActivityInfo.PackageName);
            }

            new AlertDialog.Builder(App.Current.CurrentActivity)
                .SetTitle("Auswahl für Navigation:")
                .SetSingleChoiceItems(list, -1, (o, e) =>
                {
                    ActivityInfo selectedPackage = list.GetItem(e.Which) as ActivityInfo;
                    // SetPackage pins the intent to the chosen app, so each data replacement below
                    // only has to suit that one app.
                    intent.SetPackage(selectedPackage.PackageName);

                    // Package names are compared in lower case. Five known packages get their own
                    // URI form, and any other app keeps the original google.navigation:q= URI.
                    // This first form puts longitude before latitude, so latitude 48.1 and
                    // longitude 11.5 give coordinate|11.5|48.1|drive.
                    if (selectedPackage.PackageName.ToLower().Equals("com.sygic.aura"))
                    {
                        intent.SetData(Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                            "com.sygic.aura://coordinate|{0}|{1}|drive", longitude, latitude)));
                    }
                    else if (selectedPackage.PackageName.ToLower().Equals("com.tomtom.gplay.navapp"))
                    {
                        intent.SetData(Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                            "google.navigation:ll={0},{1}", latitude, longitude)));
                    }
                    else if (selectedPackage.PackageName.ToLower().Equals("com.waze"))
                    {
                        intent.SetData(Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                            "waze://?ll={0},{1}&navigate=yes", latitude, longitude)));
                    }
                    else if (selectedPackage.PackageName.ToLower().Equals("de.infoware.maptrip.navi.license"))
                    {
                        intent.SetData(Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                            "maptrip://navigate?latitude={0}&longitude={1}", latitude, longitude)));
                    }
                    else if (selectedPackage.PackageName.ToLower().Equals("com.google.android.apps.maps"))
                    {
                        // The geo URI uses both placeholders twice: once as the location and again
                        // as the query, for example geo:48.1,11.5?q=48.1,11.5.
                        intent.SetData(Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture,
                            "geo:{0},{1}?q={0},{1}", latitude, longitude)));
                    }

                    App.Current.CurrentActivity.StartActivity(intent);
                    // The dialog is dismissed after the start so the list does not stay open
                    // behind the navigation app.
                    var dialog = o as AlertDialog;

                    dialog.Dismiss();
                })
                .Create()
                .Show();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Maps a case-insensitive orientation name to ScreenOrientation; an unknown name falls
        /// back to Unspecified. Any exception is swallowed and the current orientation is left
        /// unchanged. That covers a null orientation, which fails in ToLower, and no
        /// BrowserActivity being current.
        /// </summary>
        public Task OnLockRotationAction(string orientation)
        {
            ScreenOrientation temp = ScreenOrientation.Unspecified;

            try
            {
                switch (orientation.ToLower())
                {
                    case "unspecified":
                        temp = ScreenOrientation.Unspecified;
                        break; //Allows the screen orientation to swap between portrait and landscape.
                    case "behind":
                        temp = ScreenOrientation.Behind;
                        break; //Screen should be as the previous activity.
                    case "landscape":
                        temp = ScreenOrientation.Landscape;
                        break; //Landscape orientation.
                    case "portrait":
                        temp = ScreenOrientation.Portrait;
                        break; //Portrait orientation.
                    case "reverselandscape":
                        temp = ScreenOrientation.ReverseLandscape;
                        break; //Landscape orientation turned by 180 degrees.
                    case "reverseportrait":
                        temp = ScreenOrientation.ReversePortrait;
                        break; //Portrait orientation turned by 180 degrees.
                    case "sensorlandscape":
                        temp = ScreenOrientation.SensorLandscape;
                        break; //Landscape orientation. (If the user rotates the phone 180 degrees orientation sticks)
                    case "sensorportrait":
                        temp = ScreenOrientation.SensorPortrait;
                        break; //Portrait orientation. (If the user rotates the phone 180 degrees orientation sticks)
                    case "userlandscape":
                        temp = ScreenOrientation.UserLandscape;
                        break; //Landscape orientation. (User decides how to rotate the device.)
                    case "userportrait":
                        temp = ScreenOrientation.UserPortrait;
                        break; //Portrait orientation. (User decides how to rotate the device.)
                    case "sensor":
                        temp = ScreenOrientation.Sensor;
                        break; //Screen rotated to orientation based on motion sensors.
                    case "fullsensor":
                        temp = ScreenOrientation.FullSensor;
                        break; //With a Motion sensors.
                    case "nosensor":
                        temp = ScreenOrientation.Nosensor;
                        break; //Ignores readings of sensors and rotate.
                    case "fulluser":
                        temp = ScreenOrientation.FullUser;
                        break; //Uses all the posibilities for user.
                    case "locked":
                        temp = ScreenOrientation.Locked;
                        break; //Lock devices current rotation
                    default:
                        temp = ScreenOrientation.Unspecified;
                        break; //Allows the screen orientation to swap between portrait and landscape.
                }

                // The requested orientation is set only after the switch has picked a value, so a
                // single assignment covers every case.
                CurrentActivity.RequestedOrientation = temp;
            }
            catch (Exception e)
            {
            }


            return Task.CompletedTask;
        }

        public Task OnLogoutAction()
        {
            // Clears the stored session state first, then finishes whichever activity is current,
            // whatever its type.
            LoginActivity.SetSessionState(false);
            App.Current.CurrentActivity.Finish();
            return Task.CompletedTask;
        }

        public Task OnRedirectAction(string redirectUriPath)
        {
            // The path is appended as given after a fixed base that already ends in a slash, so a
            // leading slash in redirectUriPath produces a double slash.
            App.Current.CurrentActivity.RunOnUiThread(() => { View.LoadUrl("http://mobility/" + redirectUriPath); });
            return Task.CompletedTask;
        }

        public Task OnSecLockAction(string action, string id, string lockdata)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // The three values are escaped separately and passed to SecLockReceived as three
                // distinct string arguments.
                View.EvaluateJavascript($"SecLockReceived('{JsString(action)}','{JsString(id)}','{JsString(lockdata)}')", null);
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows an OK/Abbruch dialog and returns at once, before the user answers. OK later runs
        /// eval(javascriptFunc) on the UI thread, and Abbruch only closes the dialog.
        /// </summary>
        public Task OnConfirmAction(string question, string javascriptFunc)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(App.Current.CurrentActivity);
            alert.SetMessage(question);

            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {
                App.Current.CurrentActivity.RunOnUiThread(() =>
                {
                    // javascriptFunc is inserted without quotes, so the page first evaluates it as
                    // an expression and then passes the result to eval. To have code run by eval,
                    // the argument must itself be a quoted script string.
                    View.EvaluateJavascript($"eval({javascriptFunc})", null);
                });
            });
            alert.SetNegativeButton("Abbruch", (senderAlert, args) =>
            {
            });
            Dialog dialog = alert.Create();
            dialog.Show();

            return Task.CompletedTask;
        }

        public Task OnGetDeviceId(string id, string scope)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // The scope is compared case-sensitively with "tourlist". That scope records a
                // deviceid change through the page's tourdata and submits it with mob.data.submit;
                // any other scope only shows the id as text in 'deviceId'.
                if (!scope.Equals("tourlist"))
                {
                    View.EvaluateJavascript("document.getElementById('deviceId').textContent = 'Geräte-ID: " + JsString(id) + "';",
                        null);
                    return;
                }

                View.EvaluateJavascript("var changes=tourdata.createToursChange('deviceid', '" + JsString(id) +
                                        "');mob.data.submit(changes);", null);
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the camera overlay with German texts and resolves to the scanned text. The result
        /// is null when the scan ends without a barcode, for example when the user cancels.
        /// </summary>
        public async Task<string> OnScanWithCamera()
        {
            TaskCompletionSource<string> scanResult = new TaskCompletionSource<string>();
            MobileBarcodeScanner.Initialize(App.Current);
            var scanner = new ZXing.Mobile.MobileBarcodeScanner
            {
                UseCustomOverlay = false,
                TopText = "Kamera auf den QR-Code richten",
                BottomText = "Das Scannen erfolgt automatisch",
                CancelButtonText = "Abbruch",
                FlashButtonText = "Licht"
            };
            //Start scanning
            await scanner.Scan().ContinueWith(t =>
            {
                // t.Result is null when Scan ends without a result, so the null-conditional chain
                // yields null instead of throwing. TrySetResult ignores any later attempt to set
                // the source.
                scanResult.TrySetResult(t?.Result?.Text);
            });
            // Cancel runs after the scan task has finished and closes the scanner view if it is
            // still open.
            scanner.Cancel();

            // The continuation above has already completed the source, so this await finishes
            // immediately.
            var resulting = await scanResult.Task;

            return resulting;
        }

        public Task OnGetMemoryUsage()
        {
            string memoryUsage = "";
            // The helper's text is put after the fixed label through innerHTML. A null from the
            // helper skips the page update entirely.
            memoryUsage = Helpers.GetFreeRAM(Android.App.Application.Context);
            if (memoryUsage != null)
            {
                App.Current.CurrentActivity.RunOnUiThread(() =>
                {
                    // Exceptions from the script call are swallowed, so a page without the
                    // 'memoryUsage' element does not disturb the caller.
                    try
                    {
                        View.EvaluateJavascript(
                            "document.getElementById('memoryUsage').innerHTML = 'RAM-Auslastung " + memoryUsage + "';",
                            null);
                    }
                    catch (Exception e)
                    {
                    }
                });
            }

            return Task.CompletedTask;
        }

        public Task OnGetResolution()
        {
            // Reads the pixel size from the application's display metrics, for example "Höhe: 2400
            // Breite: 1080". When no metrics are available, the 'resolution' element is set to an
            // empty string.
            var displayMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
            string resolution = "";
            if (displayMetrics != null)
            {
                resolution = "Höhe: " + displayMetrics.HeightPixels +
                             " Breite: " + displayMetrics.WidthPixels;
            }

            if (resolution != null)
            {
                App.Current.CurrentActivity.RunOnUiThread(() =>
                {
                    try
                    {
                        View.EvaluateJavascript(
                            "document.getElementById('resolution').innerHTML = '" + resolution + "';", null);
                    }
                    catch (Exception e)
                    {
                    }
                });
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Echoes the blob back as an already completed task. Null or empty input resolves to an
        /// empty string.
        /// </summary>
        public Task<string> OnTransferPicture(string blob)
        {
            var src = new TaskCompletionSource<string>();
            if (!string.IsNullOrEmpty(blob))
            {
                src.SetResult(blob);
            }
            else
            {
                src.SetResult("");
            }

            return src.Task;
        }

        /// <summary>
        /// Resolves to true once the PNG is stored, and on newer Android versions also handed to a
        /// share chooser. It resolves to false when decoding gives no bitmap or when any step
        /// throws.
        /// </summary>
        public Task<bool> OnExportBitmapAsPNG(string base64, string filename, string extension)
        {
            TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
            try
            {
                // Only the exact PNG data-URI prefix is removed. Any other prefix goes to the
                // decoder unchanged, and the decoder then has to handle it.
                var bmp =
                    Helpers.BitmapFromBase64(base64.Replace("data:image/png;base64,",
                        ""));
                if (bmp != null)
                {
                    string fileSave = "";
                    // An empty filename leaves fileSave empty. The MediaStore title and display
                    // name are then empty, and the older path writes a file named just ".png".
                    if (!string.IsNullOrEmpty(filename))
                        fileSave = Helpers.GenerateFileNameForImage(filename, "");

                    // An SDK level above 28 means API 29 (Android 10) or later. There the image
                    // goes through MediaStore instead of a direct file path.
                    if ((int)Build.VERSION.SdkInt > 28)
                    {
                        Intent share = new Intent(Intent.ActionSend);
                        share.SetType("image/png");

                        ContentResolver cr = CurrentActivity.ContentResolver;

                        ContentValues contentValues = new ContentValues();
                        contentValues.Put(MediaStore.Images.Media.InterfaceConsts.Title, fileSave);
                        contentValues.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/png");
                        contentValues.Put(MediaStore.Images.Media.InterfaceConsts.DisplayName, fileSave);

                        // Insert creates the gallery entry and returns a content URI. The bytes
                        // are written through that URI, and the same URI is shared.
                        Android.Net.Uri saveImageUri = cr.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
                        try
                        {
                            var outputStream = cr.OpenOutputStream(saveImageUri);
                            // The quality value is ignored for PNG, which is lossless.
                            bmp.Compress(Bitmap.CompressFormat.Png, 100, outputStream);

                            outputStream.Close();
                        }
                        catch (Exception e)
                        {
                            // A write failure returns false before the share intent is built,
                            // though the gallery entry inserted above remains.
                            result.SetResult(false);
                            return result.Task;
                        }


                        // ExtraStream carries the content URI, so the receiving app reads the
                        // image from MediaStore rather than from a file path.
                        share.PutExtra(Intent.ExtraStream, saveImageUri);
                        share.PutExtra(Intent.ExtraText, "Sharing some images from android!");

                        CurrentActivity.StartActivity(Intent.CreateChooser(share, "Share Image"));
                        result.SetResult(true);

                        return result.Task;
                    }

                    // Older versions write into the app-specific Downloads folder under the
                    // generated name plus ".png". FileMode.Create overwrites an existing file with
                    // the same name.
                    var pathFirst = CurrentActivity.ApplicationContext.GetExternalFilesDir(Environment.DirectoryDownloads).AbsolutePath +
                                 File.Separator + fileSave + ".png";
                    using (var os = new FileStream(pathFirst, FileMode.Create))
                    {
                        bmp.Compress(Bitmap.CompressFormat.Png, 100, os);
                        os.Close();

                        result.SetResult(true);

                        return result.Task;
                    }
                }


                // Reached only when the decoder returned null.
                result.SetResult(false);

                return result.Task;
            }
            catch (Exception e)
            {
                result.SetResult(false);

                return result.Task;
            }
        }

        /// <summary>
        /// Encodes the input with ZXing in the named format and draws its modules as a black and
        /// white bitmap. It saves a JPEG copy to Downloads and shows the image in the page element
        /// 'barcodeImage'.
        /// </summary>
        public Task OnGenerateQRFromString(string codeType, string input, int size, int smallSize)
        {
            TaskCompletionSource<Bitmap> result = new TaskCompletionSource<Bitmap>();

            BitMatrix bitMatrix = null;
            // Defaults of 660 and 264 apply only when both sizes are zero. If just one of them is
            // zero, both are used as given.
            if (size == 0 && smallSize == 0)
            {
                size = 660;
                smallSize = 264;
            }

            // Format names must match exactly, including case and spaces. Only AZTEC uses
            // smallSize as the height, so the defaults request 660 by 264 for it and 660 by 660
            // for the others.
            switch (codeType)
            {
                case "QR Code":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.QR_CODE, size, size);
                    break;
                case "Data Matrix":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.DATA_MATRIX, size, size);
                    break;
                case "PDF 417":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.PDF_417, size, size);
                    break;
                case "CODE 128":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.CODE_128, size, size);
                    break;
                case "CODE 39":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.CODE_39, size, size);
                    break;
                case "AZTEC":
                    bitMatrix = new MultiFormatWriter().encode(input, BarcodeFormat.AZTEC, size, smallSize);
                    break;

            }
            int iWidth = bitMatrix.Width;
            int iHeight = bitMatrix.Height;
            int[] pixels = new int[iWidth * iHeight];
            // Pixels are stored row by row: (x, y) lands at index y * iWidth + x. With a width of
            // 660, (5, 2) becomes 1325.
            for (int y = 0; y < iHeight; y++)
            {
                for (int x = 0; x < iWidth; x++)
                {
                    // Each hex string is parsed as a 64-bit value and cast to int. 0xFF000000
                    // becomes opaque black and 0xFFFFFFFF opaque white. The cast wraps both to
                    // negative ints, which is how Android stores ARGB colours with full alpha.
                    if (bitMatrix[x, y])
                        pixels[y * iWidth + x] = (int)Convert.ToInt64("FF000000", 16);
                    else
                        pixels[y * iWidth + x] = (int)Convert.ToInt64("FFFFFFFF", 16);
                }
            }

            // Argb8888 matches the 32-bit ARGB values in the array. Passing iWidth as the stride
            // means rows follow each other with no padding.
            Bitmap bitmap = Bitmap.CreateBitmap(iWidth, iHeight, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, iWidth, 0, 0, iWidth, iHeight);

            // The fixed file name in the public Downloads folder means each call replaces the
            // previous copy.
            var dir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            var file = System.IO.Path.Combine(dir.AbsolutePath, "barcode_temp.jpg");
            FileStream fos = new FileStream(file, FileMode.Create);
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, fos);
            fos.Close();

            result.TrySetResult(bitmap);
            // Android's Default Base64 flag breaks the output into lines. Decoding with Convert,
            // which skips whitespace, and encoding again gives one unbroken string that can sit
            // inside the single-quoted src literal.
            String temp = ConvertBitmapToBase64(bitmap);

            byte[] repareapictureByteArr = Convert.FromBase64String(temp);
            String temp2 = System.Convert.ToBase64String(repareapictureByteArr);

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                View.EvaluateJavascript("document.getElementById('barcodeImage').src ='data:image/jpeg; base64," + temp2 + "';", null);
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Prepares the tessdata files and runs German recognition on the picture bytes. It
        /// resolves with the text of all blocks, or an empty string when the image cannot be set. A
        /// confirmation dialog is shown, but the method returns without waiting for the user's
        /// choice.
        /// </summary>
        public async Task<string> OnOCR(byte[] picture)
        {
            TaskCompletionSource<string> ocrResult = new TaskCompletionSource<string>();

            // CopyAssets returns the folder that contains tessdata, which is the form Init expects
            // as its data path. It returns null when copying failed.
            string path2 = await CopyAssets();

            var path = path2;

            var api = new TesseractApi(Android.App.Application.Context, AssetsDeployment.OncePerVersion);
            // "deu" selects the German trained data file inside that tessdata folder.
            await api.Init(path, "deu");

            var localSdCard = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);

            var success = await api.SetImage(picture);


            if (success)
            {
                var blocks = api.Results(PageIteratorLevel.Block).ToList();
                var paragraphs = api.Results(PageIteratorLevel.Paragraph).ToList();
                var symbols = api.Results(PageIteratorLevel.Symbol).ToList();
                var textlines = api.Results(PageIteratorLevel.Textline).ToList();
                var words = api.Results(PageIteratorLevel.Word).ToList();

                var temp = "";
                // Each block's text is followed by a space, so blocks "AB 12" and "X" produce "AB
                // 12 X ".
                foreach (var result in blocks)
                {
                    temp = temp + result.Text + " ";
                }

                ocrResult.SetResult(temp);
            }
            else
            {
                ocrResult.SetResult("");
            }

            // The source was already completed above, so reading Task.Result inside the dialog
            // code does not block the UI thread.
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                var alert = new Android.App.AlertDialog.Builder(App.Current.CurrentActivity);
                alert.SetMessage("Code erkannt: " + ocrResult.Task.Result);

                // Übernehmen writes the escaped recognised text into the page element 'ocrId'.
                alert.SetPositiveButton("Übernehmen", (senderAlert, args) =>
                {
                    App.Current.CurrentActivity.RunOnUiThread(() =>
                    {
                        View.EvaluateJavascript("document.getElementById('ocrId').textContent = '" + JsString(ocrResult.Task.Result) + "';",
                            null);
                    });
                });
                // Manuelle Eingabe queues two UI-thread calls in order: it first closes the popup
                // 'popupOCR' and then opens 'popupManualInput'.
                alert.SetNeutralButton("Manuelle Eingabe", (senderAlert, args) =>
                {
                    App.Current.CurrentActivity.RunOnUiThread(() =>
                    {
                        View.EvaluateJavascript("$('#popupOCR').popup('close');",
                            null);
                    });
                    App.Current.CurrentActivity.RunOnUiThread(() =>
                    {
                        View.EvaluateJavascript("$('#popupManualInput').popup('open');",
                            null);
                    });
                });
                // Wiederholen only closes the dialog and sends nothing to the page.
                alert.SetNegativeButton("Wiederholen", (senderAlert, args) =>
                {
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            });

            var returnResult = await ocrResult.Task;

            return returnResult;
        }

        /// <summary>
        ///  Copy files from /Assets/tessdata to local storage
        /// </summary>
        /// <returns>Return new path as default</returns>
        private async Task<string> CopyAssets()
        {

            try
            {
                AssetManager assetManager = Android.App.Application.Context.Assets;

                // Names of the files bundled under the assets folder tessdata. Each of them is
                // copied by the loop below.
                string[] assets = assetManager.List("tessdata");

                Java.IO.File path = Android.App.Application.Context.GetExternalFilesDir(null);
                Java.IO.File tessdata = new Java.IO.File(Android.App.Application.Context.GetExternalFilesDir(null), "tessdata");

                // A missing folder is created and filled without any version check. Because this
                // branch writes no version file, the next call finds no version, copies again and
                // records the version then.
                if (!tessdata.Exists())
                {
                    tessdata.Mkdir();
                }
                else if (_assetsDeployment == AssetsDeployment.OncePerVersion)
                {

                    //Check version code of current apk to make sure to copy assets if newer.
                    PackageInfo info = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);

                    // Compares the installed package's version name with the one stored in
                    // tessdata/version. When they are equal, for example "2.3" and "2.3", the
                    // method returns early and copies nothing.
                    string currentVersionName = info.VersionName;
                    Java.IO.File versionFile = new Java.IO.File(tessdata, "version");

                    if (versionFile.Exists())
                    {
                        string versionName = System.IO.File.ReadAllText(versionFile.AbsolutePath);
                        if (currentVersionName == versionName)
                        {
                            //No need to copy assets. we have assets for the app.
                            return path.AbsolutePath;
                        }
                        versionFile.Delete();
                    }

                    // This write also creates the version file when it was missing, so the next
                    // call with the same version skips the copy.
                    System.IO.File.WriteAllText(versionFile.AbsolutePath, currentVersionName);
                }

                foreach (string asset in assets)
                {
                    using (System.IO.Stream inStream = assetManager.Open("tessdata/" + asset))
                    {
                        Java.IO.File file = new Java.IO.File(tessdata, asset);
                        // An existing copy is deleted before writing, so each run replaces files
                        // left from an older app version.
                        if (file.Exists())
                        {
                            file.Delete();
                        }

                        using (System.IO.FileStream outStream = new System.IO.FileStream(file.AbsolutePath, System.IO.FileMode.Create))
                        {
                            await inStream.CopyToAsync(outStream);
                            await outStream.FlushAsync();
                        }
                    }
                }

                // Returns the parent external files folder, not tessdata itself. Any exception in
                // the steps above makes the method return null instead.
                return path.AbsolutePath;
            }
            catch (Exception e)
            { }
            return null;
        }

        private static string JsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '\'' || c == '"')
                    sb.Append('\\').Append(c);
                else if (c < 0x20 || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compresses to JPEG at quality 100 and encodes the bytes with Android's Default Base64
        /// flag, which adds line breaks to the output.
        /// </summary>
        public static String ConvertBitmapToBase64(Bitmap bitmap)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            byte[] byteArray = stream.ToArray();
            string repareapictureByte = Android.Util.Base64.EncodeToString(byteArray, Android.Util.Base64Flags.Default);

            return repareapictureByte;
        }

        /// <summary>
        /// Download tesseract data directly into android external storage
        /// </summary>
        private Task DownloadTesseract()
        {
            // The progress text is shown before the download starts.
            DialogHelper.UpdateProgress("Tesseract wird heruntergeladen... bitte warten");
            WebClient wc = new WebClient();

            wc.DownloadDataCompleted += (s, e) =>
            {
            };


            {
                String downloadUrl = "https://downloads.example/tessdata/tesseract-ocr-3.02.deu.tar.gz";
                DevicePolicyManager devicePolicyManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.DevicePolicyService) as DevicePolicyManager;
                bool isOwner = devicePolicyManager.IsDeviceOwnerApp(Android.App.Application.Context.PackageName);
                if (isOwner)
                {
                    devicePolicyManager.ClearDeviceOwnerApp(Android.App.Application.Context.PackageName);
                }

                // Any earlier copy of the archive in the public Downloads folder is deleted first,
                // so the download writes a fresh file.
                File path2 = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + "/" + "tesseract-ocr-3.02.deu.tar.gz");
                
                if (path2.Exists())
                {
                    var result = path2.Delete();
                }


                String filename = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads) + "/" + "tesseract-ocr-3.02.deu.tar.gz";
                try
                {
                    // DownloadFile blocks until the transfer ends. Failures are swallowed, so the
                    // method completes the same way whether or not the download worked.
                    wc.DownloadFile(new System.Uri(downloadUrl), filename);
                }
                catch (Exception e)
                {

                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Finds launcher activities whose task affinity equals the given name; an activity's
        /// affinity defaults to its package name. For each match, it starts that package's launch
        /// intent from the application context. A package with several such launcher activities is
        /// therefore started once per match.
        /// </summary>
        public Task OnStartExternalApp(string packagename)
        {
            Intent i;
            PackageManager manager = Android.App.Application.Context.PackageManager;

            Intent mainIntent = new Intent(Intent.ActionMain, null);
            mainIntent.AddCategory(Intent.CategoryLauncher);

            var apps = manager.QueryIntentActivities(mainIntent, 0).ToList();

            foreach (var app in apps)
            {
                if (app.ActivityInfo == null)
                    continue;
                if (app.ActivityInfo.TaskAffinity != null && app.ActivityInfo.TaskAffinity.Equals(packagename))
                {
                    i = manager.GetLaunchIntentForPackage(app.ActivityInfo.TaskAffinity);
                    Android.App.Application.Context.StartActivity(i);
                }
            }

            return Task.CompletedTask;
        }

        public Task OnTestNFC()
        {
            // Delegates to OnStartExternalApp with a fixed package name. Nothing is awaited from
            // the started app.
            OnStartExternalApp("eu.fmtec.nfc.module");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs only when a BrowserActivity is current. It launches the external NFC app with fixed
        /// test parameters plus the given GeneralLockData, awaits its result through request code
        /// 11 and shows that result as a page alert. The returned route stays a single space when
        /// no app matches or another activity type is current.
        /// </summary>
        public async Task<string> OnSecLockActionTest(string action, byte[] generalLockData)
        {
            Wellanor.Mobile.Droid.Activities.BaseActivity activity = App.Current.CurrentActivity;
            string route = " ";

            if (activity is Wellanor.Mobile.Droid.Activities.BrowserActivity)
            {
                // Wraps the lock data; only its GeneralLockData is read when the extras are built
                // below.
                SecLockEventArgs secLockEvArgs = new SecLockEventArgs(generalLockData,
                    null, null);

                Intent i;
                PackageManager manager = Android.App.Application.Context.PackageManager;

                Intent mainIntent = new Intent(Android.Content.Intent.ActionMain, null);
                mainIntent.AddCategory(Intent.CategoryLauncher);

                var apps = manager.QueryIntentActivities(mainIntent, 0).ToList();

                foreach (var app in apps)
                {
                    if (app.ActivityInfo == null)
                        continue;
                    if (app.ActivityInfo.TaskAffinity != null && app.ActivityInfo.TaskAffinity.Equals("eu.fmtec.nfc"))
                    {
                        i = manager.GetLaunchIntentForPackage(app.ActivityInfo.TaskAffinity);
                        i.PutExtra("CallerAppPackageName", activity.Application.PackageName);
                        i.PutExtra("CallerAppResourceId", 2131165507);
                        i.PutExtra("Language", "de");
                        i.PutExtra("AppTitle", "Test");
                        i.PutExtra("Color", "033769");
                        i.PutExtra("Command", "Identify");
                        i.PutExtra("SiteNo", "ROSENHEIM");
                        i.PutExtra("TextColor", "033769");
                        i.PutExtra("ButtonsColor", "033769");
                        i.PutExtra("EmployeeNo", "12345");
                        i.PutExtra("EquipmentLockData", "");
                        i.PutExtra("LocationLockData", "");
                        i.PutExtra("GeneralLockData", secLockEvArgs.GeneralLockData);
                        i.PutExtra("ForcePickup", false);
                        i.SetFlags(ActivityFlags.PreviousIsTop);

                        // A new source is created before each start, so OnActivityResult has a
                        // target when code 11 comes back.
                        nfcTestTask = new TaskCompletionSource<string>();

                        // Request code 11 is the value OnActivityResult maps back to nfcTestTask.
                        activity.StartActivity(i, 11, OnActivityResult);

                        // The await sits inside the loop, so if several apps match, each is
                        // launched only after the previous one has returned its result.
                        string nfcTest = await nfcTestTask.Task;

                        route = nfcTest;
                    }
                }
            }

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // The escaped route is shown in a page alert and also returned to the caller.
                View.EvaluateJavascript("alert('" + JsString(route) + "')", null);
            });

            return route;
        }

        protected void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // For request codes 10 and 11, reads the extras of the returned intent; any other code
            // leaves the result empty. Each key overwrites the result, so only the value of the
            // last key visited is delivered. Code 10 then completes generalNFCTestTask, and every
            // other code completes nfcTestTask.
            String result = "";
            if (requestCode == 11 || requestCode == 10)
            {
                // data is null when the other app finishes without returning an intent. The result
                // then stays empty.
                Bundle returnedbundle = data?.Extras;
                if (returnedbundle != null)
                {
                    foreach (String key in returnedbundle.KeySet())
                    {
                        String keyValueString = key;
                        var xValue = returnedbundle.Get(keyValueString);
                        result = xValue.ToString();
                    }
                }
            }

            (requestCode == 10 ? generalNFCTestTask : nfcTestTask).SetResult(result);
        }

        public Task<string> NFCResult(string result)
        {
            // Wraps the given string, unchanged, in an already completed task.
            return Task.FromResult(result);
        }

        public Task OnFileWriteToStorage(object file, string type)
        {

            return Task.CompletedTask;
        }

        /// <summary>
        /// Follows the same flow as OnSecLockActionTest, but for a different NFC app. It sends no
        /// extras and uses request code 10 with generalNFCTestTask. The result is shown as an alert
        /// and returned, and stays a single space when nothing was launched.
        /// </summary>
        public async Task<string> ReadGeneralNFC()
        {
            Wellanor.Mobile.Droid.Activities.BaseActivity activity = App.Current.CurrentActivity;
            string route = " ";

            if (activity is Wellanor.Mobile.Droid.Activities.BrowserActivity)
            {
                Intent i;
                PackageManager manager = Android.App.Application.Context.PackageManager;

                Intent mainIntent = new Intent(Android.Content.Intent.ActionMain, null);
                mainIntent.AddCategory(Intent.CategoryLauncher);

                var apps = manager.QueryIntentActivities(mainIntent, 0).ToList();

                foreach (var app in apps)
                {
                    if (app.ActivityInfo == null)
                        continue;
                    if (app.ActivityInfo.TaskAffinity != null &&
                        app.ActivityInfo.TaskAffinity.Equals("com.wellanor.nfc"))
                    {

                        i = manager.GetLaunchIntentForPackage(app.ActivityInfo.TaskAffinity);
                        generalNFCTestTask = new TaskCompletionSource<string>();
                        activity.StartActivity(i, 10, OnActivityResult);

                        string nfcTest = await generalNFCTestTask.Task;

                        route = nfcTest;
                    }
                }
            }

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                View.EvaluateJavascript("alert('" + JsString(route) + "')", null);
            });

            return route;
        }

        public Task OnBackPressed()
        {
            // Hides the soft keyboard of the focused view. When no view has focus, nothing
            // happens.
            CurrentActivity.RunOnUiThread(() =>
            {
                Android.Views.View view = CurrentActivity.CurrentFocus;
                if (view != null)
                {
                    var inputManager = (InputMethodManager)(CurrentActivity.GetSystemService(Context.InputMethodService));

                    inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
                }
            });

            return Task.CompletedTask;
        }

        public Task OnWakeLock(string release)
        {
            // Only the exact, case-sensitive value "true" acquires the lock, and any other value
            // releases it. A full wake lock keeps the screen on, and it is created once and then
            // reused by later calls.
            if (release.Equals("true"))
            {
                if (wl == null)
                {
                    // The power manager comes from the WebView's context, so a BrowserActivity
                    // must be current for the first acquire.
                    PowerManager pm = (PowerManager)View.Context.GetSystemService(Context.PowerService);
                    wl = pm.NewWakeLock(WakeLockFlags.Full, "MyWakeLock");
                    wl.Acquire();
                }
                else if (!wl.IsHeld)
                {
                    wl.Acquire();
                }

            }
            else
            {
                // Releasing only while the lock is held avoids the exception Android throws when a
                // reference-counted lock is released more times than it was acquired.
                if (wl != null && wl.IsHeld)
                {
                    wl.Release();
                }
            }

            return Task.CompletedTask;
        }

        public Task OnPhone(string phone)
        {
            // ActionDial opens the dialer with the number filled in but does not place the call.
            // The number is appended after tel: without encoding.
            Android.Net.Uri number = Android.Net.Uri.Parse("tel:" + phone);
            Intent callIntent = new Intent(Intent.ActionDial, number);
            CurrentActivity.StartActivity(callIntent);
            return Task.CompletedTask;
        }
        public Task OnSendMail(string driver, string vehicle, string subject, string text, bool isPrio, string destination)
        {
            Intent contactIntent = new Intent(Intent.ActionSend);
            contactIntent.SetAction(Intent.ActionSend);
            // The message/rfc822 type limits the apps that answer to email clients. Destination
            // goes in as a one-element recipient array.
            contactIntent.SetType("message/rfc822");
            contactIntent.PutExtra(Intent.ExtraEmail, new[] { destination });
            contactIntent.PutExtra(Intent.ExtraSubject, subject);
            contactIntent.PutExtra(Intent.ExtraText, text);

            Android.App.Application.Context.StartActivity(contactIntent);

            return Task.CompletedTask;
        }

        public Task ShowPushMessage(string message, bool toastLength)
        {
            // A true toastLength shows the toast for the long duration, and false for the short
            // one.
            Toast.MakeText(Application.Context, message, toastLength ? ToastLength.Long : ToastLength.Short).Show();


            return Task.CompletedTask;
        }

        public Task OnGetPhoneId()
        {
            return Task.CompletedTask;
        }

        public Task<bool> OnCheckNFC()
        {
            TaskCompletionSource<bool> result = new TaskCompletionSource<bool>();
            // Resolves true only when NFC hardware exists and is switched on. DefaultAdapter is
            // null on devices without NFC.
            NfcManager manager = CurrentActivity.ApplicationContext.GetSystemService(Context.NfcService) as NfcManager;
            NfcAdapter adapter = manager.DefaultAdapter;
            if (adapter != null && adapter.IsEnabled)
            {
                result.SetResult(true);
            }
            else
            {
                result.SetResult(false);
            }


            return result.Task;
        }


        public Task<PhoneContact> OnReadContacts(string searchName)
        {
            TaskCompletionSource<PhoneContact> result = new TaskCompletionSource<PhoneContact>();
            PhoneContact result2 = new PhoneContact();

            if (!string.IsNullOrEmpty(searchName))
            {
                // Queries every phone row. Each row holds one number of a contact, so a contact
                // with two numbers appears twice.
                using (var phones = Android.App.Application.Context.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, null, null, null, null))
                {
                    if (phones != null)
                    {
                        while (phones.MoveToNext())
                        {
                            try
                            {
                                var name =
                                    phones.GetString(phones.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts
                                        .DisplayName));
                                // Contains is a case-sensitive substring match: "Anna" matches
                                // "Anna Berger" but not "anna berger". The first matching row wins
                                // and the loop stops.
                                if (name.Contains(searchName))
                                {
                                    // "data1" is the column in which phone rows store the number.
                                    var phoneNumber = phones.GetString(phones.GetColumnIndex("data1"));
                                    // Only the first two space-separated parts are kept. "Anna
                                    // Maria Berger" gives FirstName Anna and LastName Maria, and a
                                    // single word gives an empty LastName.
                                    string[] strFirstSecondName = name.Split(' ');
                                    PhoneContact tempContact = new PhoneContact();
                                    tempContact.FirstName = strFirstSecondName[0];
                                    if (strFirstSecondName.Length > 1)
                                        tempContact.LastName = strFirstSecondName[1];
                                    else
                                    {
                                        tempContact.LastName = "";
                                    }

                                    tempContact.PhoneNumber = phoneNumber;
                                    result.SetResult(tempContact);
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                // A row that throws, for example one with a null display name, is
                                // skipped and the search goes on.
                                continue;
                            }
                        }

                        phones.Close();
                    }
                }
            }

            // This takes effect only when no match was set above, in which case the task resolves
            // to the empty contact.
            result.TrySetResult(result2);

            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                // The number is shown in 'phoneNumber'. JsString turns a null number into an empty
                // string.
                View.EvaluateJavascript(
                    "document.getElementById('phoneNumber').textContent = '" + JsString(result.Task.Result.PhoneNumber) +
                    "'; ", null);
            });

            return result.Task;
        }

        public Task DisableBackPress(string disable)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Adds up the received and sent bytes of this app's mobile-network buckets into text such
        /// as "Received:1024 Transmitteld: 512". A RemoteException from the query is swallowed.
        /// </summary>
        public Task<string> OnGetTrafficStats()
        {
            string traffic = "";

            // The helper's device id is passed as the subscriber id for the mobile query.
            string subid = Helpers.GetDeviceId(Android.App.Application.Context);
            NetworkStatsManager networkStatsManager = (NetworkStatsManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NetworkStatsService);

            // Passing the app's own uid limits the sum to this app's traffic.
            int uid = Android.OS.Process.MyUid();
            NetworkStats networkStats = null;
            try
            {
                networkStats = networkStatsManager.QueryDetailsForUid(ConnectivityType.Mobile,
                    subid,
                    0,
                    DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond,
                    uid);
            }
            catch (Android.OS.RemoteException e)
            {
            }

            ConnectivityManager connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.App.Application.ConnectivityService);
            long rxBytes = 0, txBytes = 0;
            // Each bucket is read into a new Bucket object, and its byte counts are added to the
            // running totals.
            while (networkStats.HasNextBucket)
            {
                NetworkStats.Bucket bucket = new NetworkStats.Bucket();
                networkStats.GetNextBucket(bucket);
                rxBytes += bucket.RxBytes;
                txBytes += bucket.TxBytes;
            }

            traffic = "Received:" + rxBytes + " Transmitteld: " + txBytes;


            return Task.FromResult(traffic);
        }

        public Task OnReadNFC()
        {
            // Always throws NotSupportedException. NFC reads in this handler go through
            // ReadGeneralNFC and OnSecLockActionTest instead.
            throw new System.NotSupportedException();
        }

        public Task<float> GetBrightness()
        {
            TaskCompletionSource<float> result = new TaskCompletionSource<float>();

            // ScreenBrightness runs from 0 to 1. A negative value means the window does not
            // override the system brightness.
            WindowManagerLayoutParams lp = CurrentActivity.Window.Attributes;

            result.SetResult(lp.ScreenBrightness);

            return result.Task;
        }

        public Task SetBrightness(float brightness)
        {
            App.Current.CurrentActivity.RunOnUiThread(() =>
            {
                WindowManagerLayoutParams lp = CurrentActivity.Window.Attributes;

                // Change values
                lp.ScreenBrightness = brightness;
                // Assigning Attributes back is what makes the window apply the new brightness;
                // changing lp alone has no visible effect.
                CurrentActivity.Window.Attributes = lp;
            });

            return Task.CompletedTask;
        }

        public Task OnSetCurrentPage(string current)
        {
            // CurrentPage is stored only when the browser activity has a Mobility object with a
            // Configuration. Otherwise the value is dropped.
            if (CurrentActivity.Mobility?.Configuration != null)
            {
                CurrentActivity.Mobility.Configuration.CurrentPage = current;
            }
            
            return Task.CompletedTask;
        }
    }
}
