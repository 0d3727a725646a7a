/*
 * Captures photos and speech input by starting other activities and turning their results into
 * Media or Speech objects. Each picture entry point copies its arguments into fields, creates a
 * new taskPictureTask, launches a camera intent with a request code and awaits the task;
 * OnActivityResult later reads those fields and completes it. The fields and the task are shared,
 * so a capture started before the previous one returns replaces what the earlier caller waits on.
 * Request code 1312 reads a MediaStore row and 2 an inline thumbnail. Any other code reads a
 * temporary file that is rotated from EXIF, scaled, sharpened and stamped with text. Helpers find
 * camera apps and save images to the gallery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Java.IO;
using Wellanor.Mobile.Droid.Activities;
using Wellanor.Mobile.Droid.Utils;
using Wellanor.Mobile.UI.Medias;
using Environment = Android.OS.Environment;
using Path = System.IO.Path;
using Orientation = Android.Media.Orientation;

namespace Wellanor.Mobile.Droid.Medias
{
    public class DroidMediaManager : IMediaManager
    {
        bool isRecording = false;
        /// <summary>
        /// Collects recognized speech: each successful recognition appends its best match to the
        /// text already held here.
        /// </summary>
        EditText mFilterText = new EditText(Application.Context);

        public const string PICTURE_DIRECTORY = "wellanor Movatix";
        public const string TEMP_FILENAME = "picture.jpg";

        /// <summary>
        /// Written by the MediaStore capture paths and read back by OnActivityResult under request
        /// code 1312; a later capture replaces it.
        /// </summary>
        public Android.Net.Uri imageUri;

        /// <summary>
        /// Recreated by every picture entry point and completed by OnActivityResult with a Media or
        /// null, which is what the awaiting caller returns.
        /// </summary>
        private TaskCompletionSource<Media> taskPictureTask;
        private TaskCompletionSource<Speech> speechRecognizer;
        /// <summary>
        /// Used as the JPEG quality only on the temp-file path. TakePictureScaleQual overwrites it,
        /// so its value also applies to every later capture.
        /// </summary>
        public int DEFAULT_QUALITY = 90;

        /// <summary>
        /// These fields carry the call's arguments to OnActivityResult. Width and height matter
        /// only on the temp-file path through ResizeBitmap, and reference is stored in every Media
        /// and stamped on temp-file photos.
        /// </summary>
        private  string reference;
        private  string documentType;
        private  int width;
        private  int height;
        /// <summary>
        /// Stamped into every Media as OrderLineNo; every entry point without a line number resets
        /// it to empty.
        /// </summary>
        private string lineNo = "";
        /// <summary>
        /// Returns null at once when there is no current activity or no camera app; otherwise it
        /// waits until OnActivityResult completes the task. The document type is cleared, so the
        /// stamp shows only time and reference.
        /// </summary>
        public async Task<Media> TakePicture(string reference, int width, int height)
        {
            var activity = App.Current.CurrentActivity;
            if (activity == null || !IsThereAnAppToTakePictures(activity))
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = null;
                this.width = width;
                this.height = height;
                lineNo = "";

                var intent = new Intent(MediaStore.ActionImageCapture);

                taskPictureTask = new TaskCompletionSource<Media>();

                // On Android 10 the photo goes to a new MediaStore row under request code 1312;
                // OnActivityResult reads it back through imageUri.
                if (Build.VERSION.SdkInt == BuildVersionCodes.Q) // QUICK-FIX ohne Camera2-API
                {
                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                    imageUri = activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                    intent.PutExtra(MediaStore.ExtraOutput, imageUri);
                    activity.StartActivity(intent, 1312, OnActivityResult);
                }
                else
                {
                    // On every version except Android 10 the camera writes to the fixed temp file,
                    // which OnActivityResult reads, resizes, stamps and deletes under request code
                    // 0.
                    var file = new Java.IO.File(GetTempFilename());
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                    activity.StartActivity(intent, 0, OnActivityResult);
                }




                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Same launch flow as TakePicture. The quality only affects the temp-file path, because
        /// the MediaStore path always compresses at 90.
        /// </summary>
        public async Task<Media> TakePictureScaleQual(string reference, int width, int height, int? quality)
        {
            var activity = App.Current.CurrentActivity;

            if (activity == null || !IsThereAnAppToTakePictures(activity))
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = null;
                this.width = width;
                this.height = height;
                lineNo = "";
                if(quality != null)
                {
                    DEFAULT_QUALITY = (int)quality;
                } 

                var intent = new Intent(MediaStore.ActionImageCapture);

                taskPictureTask = new TaskCompletionSource<Media>();

                if (Build.VERSION.SdkInt == BuildVersionCodes.Q) // QUICK-FIX ohne Camera2-API
                {
                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                    imageUri = activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                    intent.PutExtra(MediaStore.ExtraOutput, imageUri);
                    activity.StartActivity(intent, 1312, OnActivityResult);
                }
                else
                {
                    var file = new Java.IO.File(GetTempFilename());
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                    activity.StartActivity(intent, 0, OnActivityResult);
                }


                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Draws a filled gray band from Left = posX to Right = bgSizeX and Top = 1 to Bottom =
        /// bgSizeY, then red text at (posX, posY). With the callers' 0 widths the band has no area,
        /// so only the text shows. Draws onto the passed bitmap, which must be mutable. On any
        /// failure the bitmap is returned as it is.
        /// </summary>
        private Bitmap AddTextToBitmap(Bitmap bitmap, String text, int posX, int posY, int textSize, int bgSizeX, int bgSizeY)
        {
            try
            {
                using var ms = new MemoryStream();
                var canvas = new Canvas(bitmap);

                Paint paint = new Paint();
                Paint paintWhite = new Paint();

                Rect rect = new Rect();

                paintWhite.Color = Android.Graphics.Color.Gray;
                paint.Color = Android.Graphics.Color.Red;
                paint.TextSize = (int)textSize;
                paint.SetStyle(Paint.Style.Fill);
                paintWhite.SetStyle(Paint.Style.Fill);

                rect.Bottom = bgSizeY;
                rect.Top = 1;
                rect.Left = posX;
                rect.Right = bgSizeX;

                canvas.DrawBitmap(bitmap, new Matrix(), paint);

                canvas.DrawRect(rect, paintWhite);

                // The y coordinate is the text baseline, so with posY 30 and size 22 the text sits
                // within roughly the top 30 pixels.
                canvas.DrawText(text, posX, posY, paint);


                return bitmap;
            }
            catch(Exception)
            {
                return bitmap;
            }
        }

        /// <summary>
        /// Returns null when there is no activity or no microphone. Otherwise it starts the system
        /// recognizer and waits for OnSpeechActivityResult, which puts the recognized text into
        /// mFilterText and completes with a Speech created without arguments.
        /// </summary>
        public async Task<Speech> SpeechControl()
        {
            var activity = App.Current.CurrentActivity;

            if (activity == null || !SpeechRecognitionHelpers.CheckIfMicrophoneAvaible())
            {
                return null;
            }

            isRecording = true;
            if (this.isRecording)
            {
                var voiceIntent = new Intent(Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, Android.Speech.RecognizerIntent.LanguageModelFreeForm);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraPrompt, "Speak now");
                // A silence length of 3000 ms and a minimum input length of 30000 ms are requested
                // through extras given by their string keys.
                voiceIntent.PutExtra("android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS", 3000);
                voiceIntent.PutExtra("android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS", 3000);
                voiceIntent.PutExtra("android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS", 30000);
                // Only the single best match is requested, which is why the result handler reads
                // matches[0].
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
                voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);
                voiceIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);

                speechRecognizer = new TaskCompletionSource<Speech>();

                activity.StartActivity(voiceIntent, 0, OnSpeechActivityResult);

                var picture = await speechRecognizer.Task;

                return picture;
            }

            return null;
        }

        /// <summary>
        /// Builds the path of picture.jpg inside a subfolder of the public pictures folder,
        /// creating the folder when it is missing. Every temp-file capture uses this one name, so
        /// each capture overwrites the previous file until OnActivityResult deletes it.
        /// </summary>
        private  string GetTempFilename()
        {
            
            Java.IO.File picturesDirectory = new Java.IO.File(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), DroidMediaManager.PICTURE_DIRECTORY);
            if (!picturesDirectory.Exists())
            {
                picturesDirectory.Mkdirs();
            }

            

            return Path.Combine(picturesDirectory.AbsolutePath, TEMP_FILENAME);
        }

        /// <summary>
        /// Only the request's own code 0 with Result.Ok writes into mFilterText. Any result
        /// completes speechRecognizer, a cancel with null, since the activity calls this only once.
        /// </summary>
        protected void OnSpeechActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Canceled is checked before the request code, so a cancel completes with null
            // whatever the code.
            if (resultCode == Result.Canceled)
            {
                speechRecognizer.TrySetResult(null);
                return;
            }

            if (requestCode == 0 && resultCode == Result.Ok)
            {
                var matches = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                if (matches.Count == 0)
                {
                    mFilterText.Text = "Nothing was recognized";
                }
                else
                {
                    // Appends without a separator: held text "abc" plus match "def" gives
                    // "abcdef".
                    string textInput = mFilterText.Text + matches[0];
                    mFilterText.Text = textInput;
                }
            }
            speechRecognizer.TrySetResult(new Speech());
        }

        /// <summary>
        /// Every launched picture activity reports here, and the request code chooses how the image
        /// is read: 1312 for a MediaStore row, 2 for an inline thumbnail, any other code for the
        /// temp file. Each branch completes taskPictureTask at most once.
        /// </summary>
        protected void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // SetResult throws if the task is already complete; the 1312 catch uses TrySetResult
            // instead.
            if (resultCode == Result.Canceled)
            {
                taskPictureTask.SetResult(null);
                return;
            }
            if (requestCode == 1312)
            {
                // This path compresses at a fixed 90 and neither resizes nor stamps the image,
                // unlike the temp-file path.
                if ((int)Build.VERSION.SdkInt >= 29)
                {
                    try
                    {
                        // Any failure while opening or decoding the row, including a null bitmap
                        // from an empty row failing at Compress, is caught and completes with
                        // null.
                        using (var stream = Application.Context.ContentResolver.OpenInputStream(imageUri))
                        {
                            Android.Graphics.Bitmap bitmap = BitmapFactory.DecodeStream(stream);

                            byte[] bitmapData;
                            using (var memStream = new MemoryStream())
                            {
                                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, memStream);
                                bitmapData = memStream.ToArray();
                            }

                            Media media = new Media()
                            {
                                Reference = reference,
                                Data = bitmapData,
                                Timestamp = DateTime.Now,
                                MimeType = "image/jpeg",
                                OrderLineNo = lineNo
                            };

                            // The inserted MediaStore row stays in place; only its bytes are
                            // copied into the Media.
                            taskPictureTask.SetResult(media);
                        }
                    }
                    catch(Exception)
                    {
                        taskPictureTask.TrySetResult(null);
                        return;
                    }
                }
                else
                {
                    if (data != null)
                    {
                        var extras = data.Extras;
                    }
                }
            }
            else if (requestCode == 2)
            {
                Android.Graphics.Bitmap bitmap = null;
                // Expects a byte[] under "data". No intent, extras or array completes with null.
                var bitmapData = (byte[]) data?.Extras?.Get("data");
                if (bitmapData == null)
                {
                    taskPictureTask.SetResult(null);
                    return;
                }
                bitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);
                if (bitmap != null)
                {
                    byte[] picturedata;
                    using (var memStream = new MemoryStream())
                    {
                        // The thumbnail is re-encoded at quality 100 and is neither resized nor
                        // stamped.
                        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, memStream);
                        picturedata = memStream.ToArray();
                    }

                    var pic = new Media
                    {
                        Reference = reference,
                        Data = picturedata,
                        Timestamp = DateTime.Now,
                        MimeType = "image/jpeg",
                        OrderLineNo = lineNo
                    };
                    taskPictureTask.SetResult(pic);
                    return;
                }
                // An undecodable thumbnail completes with null.
                taskPictureTask.SetResult(null);
            }
            else
            {
                

                // ExifInterface must read the same path given as ExtraOutput when the capture was
                // launched. If it fails, e.g. the camera wrote nothing, the result is null.
                ExifInterface ei = null;
                try
                {
                    //Parameter muss mit intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file)) übereinstimmen
                    ei = new ExifInterface(GetTempFilename());
                }
                catch (Exception)
                {
                    taskPictureTask.SetResult(null);
                    return;
                }

                // Determin photo stuff
                Orientation orientation = (Orientation)ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Undefined);


                //Convert stored image on filepath to Bitmap
                byte[] bitmapData = System.IO.File.ReadAllBytes(GetTempFilename());


                //Datei löschen
                System.IO.File.Delete(GetTempFilename());

                // Bytes are read before the file is deleted, so decoding works from memory. If
                // decoding fails the result is null.
                Bitmap bitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);

                if (bitmap == null)
                {
                    taskPictureTask.SetResult(null);
                    return;
                }
                // Rotation happens after scaling, so a Rotate90 photo scaled to 800 × 600 comes
                // out as 600 × 800.
                bitmap = ResizeBitmap(bitmap, width, height, orientation);

                if (!string.IsNullOrEmpty(documentType))
                {
                    // The document type is added only when one was set; TakePicture resets it.
                    bitmap = AddTextToBitmap(bitmap, $"{DateTime.Now.ToString()} - {reference.ToString()} - {documentType}", 1, 30, 22, 0, 0);
                }
                else
                {
                    bitmap = AddTextToBitmap(bitmap, $"{DateTime.Now.ToString()} - {reference.ToString()}", 1, 30, 22, 0, 0);
                }

                byte[] pictureData;
                using (var memStream = new MemoryStream())
                {
                    // DEFAULT_QUALITY is 90 unless TakePictureScaleQual has changed it.
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, DEFAULT_QUALITY, memStream);
                    pictureData = memStream.ToArray();
                }
                Media media = new Media
                {
                    Reference = reference,
                    Data = pictureData,
                    Timestamp = DateTime.Now,
                    MimeType = "image/jpeg",
                    OrderLineNo = lineNo
                };


                taskPictureTask.SetResult(media);

            }
        }

        /// <summary>
        /// Builds the same camera-app list that IsThereAnAppToTakePictures counts and returns it
        /// instead of a yes or no.
        /// </summary>
        private IList<ResolveInfo> AppToTakesPictures(Activity activity)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);

            IList<ResolveInfo> list = null;
            list = Application.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            // From API 30 the matches from GetCameraAppsResolveInfo are added when the list does
            // not already contain them; Contains compares by object equality.
            if ((int)Build.VERSION.SdkInt > 29)
            {
                var customList = DroidMediaManager.GetCameraAppsResolveInfo(activity);
                //get only the new apps
                foreach (var item in customList)
                {
                    if (!list.Contains(item))
                        list.Add(item);
                }
            }

            return list;
        }

        private bool IsThereAnAppToTakePictures(Activity activity)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);

            IList<ResolveInfo> list = null;
            list = Application.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if ((int)Build.VERSION.SdkInt > 29)
            {
                var customList = DroidMediaManager.GetCameraAppsResolveInfo(activity);
                //get only the new apps
                foreach (var item in customList)
                {
                    if (!list.Contains(item))
                        list.Add(item);
                }
            }

            // Available means at least one camera activity was found.
            bool isAvailable = list != null && list.Count > 0;

            return isAvailable;
        }

        /// <summary>
        /// Scales by one factor for both axes, rotates from the EXIF orientation and sharpens. The
        /// input bitmap is recycled, so callers must not use bm afterwards.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap bm, int newWidth, int newHeight, Orientation orientation)
        {
            int width = bm.Width;
            int height = bm.Height;
            float scaleWidth = ((float)newWidth) / width;
            float scaleHeight = ((float)newHeight) / height;

            // Cal the scale value (prortion)       
            float scale = (float)Math.Min(scaleWidth, scaleHeight);
            // A zero side means that side is free: 4000 × 3000 with width 1024 and height 0 uses
            // 0.256 and gives 1024 × 768.
            if (newWidth == 0) scale = scaleHeight;
            if (newHeight == 0) scale = scaleWidth;

            Matrix matrix = new Matrix();
            matrix.PostScale(scale, scale);

            Bitmap resizedBitmap = Bitmap.CreateBitmap(bm, 0, 0, width, height, matrix, false);
            bm.Recycle();


            #region Foto-Orientierung
            matrix = new Matrix();
            // Rotate90, Rotate270 and unlisted values turn the image by 90 or 270 degrees,
            // swapping its width and height. Flips and transposes are left as they are.
            switch (orientation)
            {
                case Orientation.Rotate180:
                    matrix.PreRotate(180);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    break;
                case Orientation.Rotate90:
                    matrix.PreRotate(90);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    break;
                case Orientation.Rotate270:
                    matrix.PreRotate(270);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    break;

                case Orientation.Undefined:
                case Orientation.Normal:
                case Orientation.FlipHorizontal:
                case Orientation.FlipVertical:
                case Orientation.Transpose:
                case Orientation.Transverse:
                    break;

                default:
                    matrix.PreRotate(90);
                    resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                    break;

            }
            #endregion

            // The eight neighbour weights total -4.8, so with the centre the kernel sums to 1.01.
            float[] matrixSharpenVal = {-.6f, -.6f, -.6f, 
                                         -.6f, 5.81f, -.6f,  
                                         -.6f, -.6f, -.6f };

            resizedBitmap = Helpers.DoSharpen(resizedBitmap, matrixSharpenVal);

            return resizedBitmap;
        }

        /// <summary>
        /// Completes synchronously; a null media saves nothing.
        /// </summary>
        public Task SavePictureToDisk(string filename, Media media)
        {
            if (media != null)
            {
                Helpers.SaveImageToGallery(media.Data, App.Current.CurrentActivity);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes only through request code 2, which reads the thumbnail from the "data" extra,
        /// so the result is small and unstamped. Returns null when that camera package is not
        /// installed.
        /// </summary>
        public async Task<Media> TakePictureWithBrandAndroidTest(string reference, int width, int height, string documentType)
        {
            var activity = App.Current.CurrentActivity;
            if (activity == null)
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = documentType;

                this.width = width;
                this.height = height;
                lineNo = "";

                taskPictureTask = new TaskCompletionSource<Media>();
                var intent = Application.Context.PackageManager.GetLaunchIntentForPackage("com.horner.eazybreezycamera");
                if (intent == null)
                {
                    return null;
                }
                intent.SetAction(MediaStore.ActionImageCapture);

                // Clearing the flags removes the new-task flag a launch intent carries, which
                // would otherwise keep the result from coming back to this activity.
                intent.SetFlags(0);
                activity.StartActivity(intent, 2, OnActivityResult);

                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Aims the capture at the configured camera package, or at a fixed default package when
        /// none is configured, but only when that package is installed; otherwise any camera app
        /// may answer. Unlike TakePicture it does not check for camera apps before launching.
        /// </summary>
        public async Task<Media> TakePictureWithBrandAndroid11(string reference, int width, int height, string documentType)
        {
            var activity = App.Current.CurrentActivity;

            if (activity == null)
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = documentType;

                this.width = width;
                this.height = height;
                lineNo = "";

                var intent = new Intent(MediaStore.ActionImageCapture);
                var intentQR_Test = new Intent();

                if (activity.App.Mobility?.Configuration?.CameraPackageName != null && !string.IsNullOrEmpty(activity.App.Mobility?.Configuration?.CameraPackageName))
                {
                    // This launch intent only tests whether the package is installed; the capture
                    // itself always uses intent.
                    intentQR_Test = Application.Context.PackageManager.GetLaunchIntentForPackage(activity.App.Mobility?.Configuration?.CameraPackageName);
                }
                else
                {
                    intentQR_Test = Application.Context.PackageManager.GetLaunchIntentForPackage("net.sourceforge.opencamera");
                }

                if (intentQR_Test != null)
                {
                    if (activity.App.Mobility?.Configuration?.CameraPackageName != null && !string.IsNullOrEmpty(activity.App.Mobility?.Configuration?.CameraPackageName))
                    {
                        intent.SetPackage(activity.App.Mobility?.Configuration?.CameraPackageName); // net.sourceforge.opencamera
                    }
                    else
                    {
                        intent.SetPackage("net.sourceforge.opencamera");
                    }
                }

                taskPictureTask = new TaskCompletionSource<Media>();

                // Only Android 10 uses the MediaStore row, so on other versions these captures get
                // the full resize and stamp path.
                if (Build.VERSION.SdkInt == BuildVersionCodes.Q) // QUICK-FIX ohne Camera2-API
                {
                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                    imageUri = activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                    intent.PutExtra(MediaStore.ExtraOutput, imageUri);
                    activity.StartActivity(intent, 1312, OnActivityResult);
                }
                else
                {
                    var file = new Java.IO.File(GetTempFilename());
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                    activity.StartActivity(intent, 0, OnActivityResult);
                }

                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Same checks and field setup as TakePicture, but it keeps the given document type for the
        /// stamp.
        /// </summary>
        public async Task<Media> TakePictureWithBrand(string reference, int width, int height, string documentType)
        {
            var activity = App.Current.CurrentActivity;
            if (activity == null || !IsThereAnAppToTakePictures(activity))
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = documentType;
                this.width = width;
                this.height = height;
                lineNo = "";

                var intent = new Intent(MediaStore.ActionImageCapture);

                taskPictureTask = new TaskCompletionSource<Media>();

                // From API 29 the photo goes to a new MediaStore row read back under code 1312,
                // stored at quality 90 without resizing or stamping. Width, height and
                // documentType take effect only below API 29 on the temp-file path.
                if ((int)Build.VERSION.SdkInt >= 29)
                {
                    imageUri = null;

                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.Images.Media.InterfaceConsts.Title, "New Picture");
                    // DateTime.Now.ToString() follows the current culture, so the display name's
                    // format varies with device settings.
                    values.Put(MediaStore.Images.Media.InterfaceConsts.DisplayName, "Image_" + DateTime.Now.ToString());
                    values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                    imageUri = activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                    intent.PutExtra(MediaStore.ExtraOutput, imageUri);
                    activity.StartActivity(intent, 1312, OnActivityResult);
                }
                else
                {
                    var file = new Java.IO.File(GetTempFilename());
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                    activity.StartActivity(intent, 0, OnActivityResult);
                }

                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Calls with four arguments bind to the overload above, since C# prefers the candidate
        /// without optional parameters; only calls passing lineNo reach this one. The given value
        /// is stored in every Media as OrderLineNo.
        /// </summary>
        public async Task<Media> TakePictureWithBrand(string reference, int width, int height, string documentType, string lineNo = "")
        {
            var activity = App.Current.CurrentActivity;
            if (activity == null || !IsThereAnAppToTakePictures(activity))
            {
                return null;
            }
            else
            {
                this.reference = reference;
                this.documentType = documentType;
                this.width = width;
                this.height = height;
                this.lineNo = lineNo;

                var intent = new Intent(MediaStore.ActionImageCapture);

                taskPictureTask = new TaskCompletionSource<Media>();

                if ((int)Build.VERSION.SdkInt >= 29)
                {
                    imageUri = null;

                    ContentValues values = new ContentValues();
                    values.Put(MediaStore.Images.Media.InterfaceConsts.Title, "New Picture");
                    values.Put(MediaStore.Images.Media.InterfaceConsts.DisplayName, "Image_" + DateTime.Now.ToString());
                    values.Put(MediaStore.Images.Media.InterfaceConsts.MimeType, "image/jpeg");
                    imageUri = activity.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);
                    intent.PutExtra(MediaStore.ExtraOutput, imageUri);
                    activity.StartActivity(intent, 1312, OnActivityResult);
                }
                else
                {
                    var file = new Java.IO.File(GetTempFilename());
                    intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
                    activity.StartActivity(intent, 0, OnActivityResult);
                }

                var picture = await taskPictureTask.Task;

                return picture;
            }
        }

        /// <summary>
        /// Up to API 29 it returns every activity that handles the capture intent. Above that it
        /// returns only the capture activities of one fixed package, which is empty when that
        /// package is not installed.
        /// </summary>
        public static IList<ResolveInfo> GetCameraAppsResolveInfo(Context context)
        {

            IList<ResolveInfo> cameraSpecificAppsInfo = new List<ResolveInfo>();
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            PackageManager pm = context.PackageManager;
            cameraSpecificAppsInfo = pm.QueryIntentActivities(intent, 0);
            if ((int)Build.VERSION.SdkInt > 29)
            {
                cameraSpecificAppsInfo = GetCameraSpecificAppsInfo(context);
            }

            return cameraSpecificAppsInfo;
        }

        private static IList<ResolveInfo> GetCameraSpecificAppsInfo(Context context)
        {
            IList<ResolveInfo> cameraSpecificAppsInfo = new List<ResolveInfo>();

            PackageManager pm = context.PackageManager;
            cameraSpecificAppsInfo = GetCameraSpecificAppInfo("net.sourceforge.opencamera", pm);

            return cameraSpecificAppsInfo;
        }

        /// <summary>
        /// SetPackage limits the query to activities of that one package.
        /// </summary>
        private static IList<ResolveInfo> GetCameraSpecificAppInfo(string packageName, PackageManager pm)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            intent.SetPackage(packageName);

            return pm.QueryIntentActivities(intent, 0);
        }
    }
}
