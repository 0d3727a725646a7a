/*
 * Collects unrelated static helpers for the Android app: byte and text conversion, gzip, traffic
 * and memory readouts, device identifiers, dialogs, image loading and saving, and a parser for
 * SecLock response text. ConvertStringToSecLockData finds quoted key names and calls
 * GetSecLockResultByParameter to read the value after each known key. The other methods stand
 * alone and share no state. Several catch every exception and return quietly, so a failure shows
 * only as an empty result or a missing side effect.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Renderscripts;
using Android.Telephony;
using Android.Util;
using Wellanor.Mobile.UI.SecLock;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Wellanor.Mobile.Droid.Utils
{
    public static class Helpers
    {
        /// <summary>
        /// Get UTF-8 string from datastream
        /// </summary>
        /// <param name="fromByteArray"></param>
        /// <returns></returns>
        public static string CreateInstance(byte[] fromByteArray)
        {
            // Drops the last two bytes before decoding. A 5-byte array decodes only its first 3,
            // and an array of 0 or 1 bytes gives an empty string.
            byte[] bytes = fromByteArray.Take(fromByteArray.Length - 2).ToArray();
            // Konvertiert Byte Array in einen String
            string s = Encoding.UTF8.GetString(bytes);
            return s;
        }

        public static string FormatBytes(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double dblSByte = bytes;
            // All the work is in the loop header: each pass divides by 1024 and moves to the next
            // suffix, e.g. 1536 becomes 1.5 and "1.5 KB". It stops at TB, and negative counts stay
            // in B.
            for (i = 0; dblSByte >= 1024 && i < Suffix.Length - 1; i++, dblSByte /= 1024)
            {
            }

            // The "0.##" pattern keeps up to two decimals and uses the current culture's decimal
            // separator.
            return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
        }

        public static string GetNetworkStats()
        {
            // Counts are for this app's uid since boot. TrafficStats returns -1 where the platform
            // does not support them, which formats as "-1 B".
            long txBytes = TrafficStats.GetUidTxBytes(Application.Context.ApplicationInfo.Uid);
            long rxBytes = TrafficStats.GetUidRxBytes(Application.Context.ApplicationInfo.Uid);
            var sTX = FormatBytes(txBytes);
            var sRX = FormatBytes(rxBytes);
            var bytesFormatted = "Total Bytes Transmitted: " + sTX + "Total Bytes Received: " + sRX;
            return bytesFormatted;
        }

        public static string GetTrafficStatus(string packageName, Context context)
        {
            // GetApplicationInfo throws NameNotFoundException for a package that is not installed.
            // The counts here are raw bytes, not formatted.
            int appUid = context.PackageManager.GetApplicationInfo(packageName, 0).Uid;
            long received = TrafficStats.GetUidRxBytes(appUid);
            long transmitted = TrafficStats.GetUidTxBytes(appUid);

            return "App " + packageName + " received " + received + " bytes and transmitted " + transmitted + " bytes.";
        }

        public static void ClearCache()
        {
            try
            {
                string cacheDir = Android.App.Application.Context.CacheDir.Path;
                if (Directory.Exists(cacheDir))
                {
                    // Deletes the cache directory itself, recursively. An error part way through
                    // is swallowed and can leave some files behind.
                    Directory.Delete(cacheDir, true);
                }
            }
            catch (Exception)
            {
            }
        }

        public static string GetDeviceId(Context context)
        {
            string deviceId;
            // From API 29 the ANDROID_ID is used. Earlier releases prefer
            // TelephonyManager.DeviceId and fall back to ANDROID_ID when it is null. Unlike
            // DroidClientInfo there is no GUID fallback, so null can be returned.
            if ((int)Build.VERSION.SdkInt >= 29)
            {
                deviceId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
            }
            else
            {
                TelephonyManager mTelephony = (TelephonyManager)Android.App.Application.Context.GetSystemService(Context.TelephonyService);
                if (mTelephony.DeviceId != null)
                {
                    deviceId = mTelephony.DeviceId;
                }
                else
                {
                    deviceId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
                }
            }
            return deviceId;
        }

        public static byte[] ToGzip(this string value, CompressionLevel level = CompressionLevel.Optimal)
        {
            byte[] retVal = new byte[] { };
            byte[] bytes = Encoding.UTF8.GetBytes(value);

            using (MemoryStream input = new MemoryStream(bytes))
            {
                using (MemoryStream output = new MemoryStream())
                {
                    // The gzip stream must be disposed before output.ToArray so its final block
                    // and trailer are written; Flush alone does not finish the archive. An empty
                    // string still yields a non-empty gzip header.
                    using (GZipStream gZipStream = new GZipStream(output, level))
                    {
                        input.CopyTo(gZipStream);
                        gZipStream.Flush();
                    }
                    retVal = output.ToArray();
                }
            }

            return retVal;
        }

        public static void ShowAlertDialog(this Activity activity)
        {
            try
            {
                // The builder is made on the calling thread and only Show is posted to the UI
                // thread. An exception thrown while showing therefore escapes this catch.
                AlertDialog.Builder alert = new AlertDialog.Builder(activity);
                alert.SetTitle("Warnung");
                alert.SetMessage("Battriekapazität schwach!");
                alert.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    return;
                });

                activity.RunOnUiThread(() => { alert.Show(); });
            }
            catch (Exception)
            {
            }
        }

        public static SecLockData ConvertStringToSecLockData(this string input, byte[] data)
        {
            // Matches each double-quoted run, allowing backslash-escaped characters, so both key
            // names and quoted values are found. Only matches equal to a known key are used below.
            var r = new Regex("([\"])(?:(?=(\\\\?))\\2.)*?\\1");
            SecLockData secLockData = new SecLockData();
           
            MatchCollection matches = r.Matches(input);

            secLockData.Data = data;

            // Whatever follows the first "Exception" text is stored as the exception; the value of
            // a quoted Exception key replaces it when one can be read.
            var s = input.Split(new string[] { "Exception" }, StringSplitOptions.None);
            // With more than one "Exception" in the input, s[1] stops at the second occurrence.
            if (s != null && s.Length > 1)
                secLockData.Exception = s[1];

            if (matches != null && matches.Count > 0)
            {
                foreach (Match math in matches)
                {
                    // Strips the enclosing quotes and trims, so a match of " Status " still
                    // selects the Status case.
                    var value = math.Value.Substring(1, math.Value.Length - 2);
                    value = value.Trim();
                    switch (value)
                    {
                        case "SLId":
                            // The value is looked up in the whole input again, not at this match's
                            // position, so a repeated key always reads its first occurrence.
                            secLockData.Id = GetSecLockResultByParameter(input, value);
                            break;
                        case "BatteryRestCapacity":
                            secLockData.BatteryRestCapacity = GetSecLockResultByParameter(input, value);
                            break;
                        case "BatteryLowDetected":
                            secLockData.LowBattery = GetSecLockResultByParameter(input, value);
                            break;
                        case "CustomerId":
                            secLockData.CustomerId = GetSecLockResultByParameter(input, value);
                            break;
                        case "EquipmentNo":
                            secLockData.EquipmentNo = GetSecLockResultByParameter(input, value);
                            break;
                        case "SoftwareVersion":
                            secLockData.SoftwareVersion = GetSecLockResultByParameter(input, value);
                            break;
                        case "HardwareVersion":
                            secLockData.HardwareVersion = GetSecLockResultByParameter(input, value);
                            break;
                        case "SoftwareVersionFormatted":
                            secLockData.SoftwareVersionFormatted = GetSecLockResultByParameter(input, value);
                            break;
                        case "HardwareVersionFormatted":
                            secLockData.HardwareVersionFormatted = GetSecLockResultByParameter(input, value);
                            break;
                        case "LocationNo":
                            secLockData.LocationNo = GetSecLockResultByParameter(input, value);
                            break;
                        case "MaterialNo":
                            secLockData.MaterialNo = GetSecLockResultByParameter(input, value);
                            break;
                        case "Status":
                            secLockData.Status = GetSecLockResultByParameter(input, value);
                            break;
                        case "ProtectionClass":
                            secLockData.ProtectionClass = GetSecLockResultByParameter(input, value);
                            break;
                        case "Exception":
                            string exception = GetSecLockResultByParameter(input, value);
                            // An empty lookup keeps the text from the split above rather than
                            // clearing it.
                            if (exception != "")
                                secLockData.Exception = exception;
                            break;
    
                    }
                }
            }
            return secLockData;
        }

        public static string GetSecLockResultByParameter(string input, string command)
        {
            string result = "";
            // The lookbehind anchors just after the first place the key text appears anywhere,
            // including inside a longer key such as SoftwareVersionFormatted. A key with no comma
            // anywhere after it yields no match and an empty result.
            Regex regex = new Regex("(?<=" + command + ").*(.+?),");
            if (regex.IsMatch(input))
            {
                Match match = regex.Match(input);
                // Keeps the text up to the next comma and skips two characters for the closing
                // quote and colon. After SLId in {"SLId":"A1","Status":"OK"} the match starts with
                // ":"A1", which gives "A1" and then A1. Fewer than two characters before the comma
                // make Substring throw.
                result = match.Value.Split(',')[0].Substring(2);
                result = result.Replace("\"", "");
                if (command.Equals("EquipmentNo"))
                {
                    Regex rgx = new Regex("[^a-zA-Z0-9]");
                    // Equipment numbers keep only ASCII letters and digits, e.g. AB-12 3 becomes
                    // AB123.
                    result = rgx.Replace(result, "");
                }
            }
            return result;
        }

        public static bool CheckVersion(string currentVersion, string serverVersion)
        {
            var currentAppVersion = new Version(currentVersion);
            var serverAppVersion = new Version(serverVersion);

            // Version compares component by component, numerically, so 1.2.10 is greater than
            // 1.2.9. A missing component counts as lower, so 1.2 is less than 1.2.0. Only a
            // current version strictly greater than the server's returns true, and unparsable
            // input throws.
            int VersionComparison = currentAppVersion.CompareTo(serverAppVersion);
            if (VersionComparison > 0)
            {
                return true;
                //versionOlder
            }
            else if (VersionComparison < 0)
            {
                return false;
                //versionNewer
            }
            else
            {
                return false;
                // Version same
            }
        }

        public static byte[] StringToByteArray(String str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            // ASCIIEncoding turns each character outside ASCII into '?' (0x3F), e.g. "Ä1" gives
            // {0x3F, 0x31}.
            return encoding.GetBytes(str);
        }

        public static string GetFreeRAM(Context c){
            ActivityManager.MemoryInfo memInfo = new ActivityManager.MemoryInfo();
            ActivityManager am = (ActivityManager)c.GetSystemService(Context.ActivityService);
            am.GetMemoryInfo(memInfo);

            // Dividing by 1048576 (2^20) truncates to whole MiB. The returned text is the
            // available amount, then the total, e.g. "1536 von 3840".
            long memory = memInfo.TotalMem / 1048576L;
            long memoryAvailable = memInfo.AvailMem / 1048576L;
            long totalMem = (long)memInfo.TotalMem;
            Android.Resource.Integer memclass = new Android.Resource.Integer();
            /** return GetTotalMemory as byte count */
            long freeMemory = GC.GetTotalMemory(false);

            return memoryAvailable.ToString() + " von " + memory.ToString();
        }

        public static Bitmap DoSharpen(Bitmap original, float[] radius)
        {
            // The result has the input's size in ARGB_8888. radius is the 3x3 kernel in row order
            // and is expected to hold nine weights, e.g. {0,-1,0,-1,5,-1,0,-1,0} weights the
            // centre by 5 and subtracts its four neighbours.
            Bitmap finalBitmap = Bitmap.CreateBitmap(original.Width, original.Height, Bitmap.Config.Argb8888);

            RenderScript rs = RenderScript.Create(Application.Context);
            Allocation allocIn = Allocation.CreateFromBitmap(rs, original);
            Allocation allocOut = Allocation.CreateFromBitmap(rs, finalBitmap);

            ScriptIntrinsicConvolve3x3 convolution = ScriptIntrinsicConvolve3x3.Create(rs, Android.Renderscripts.Element.U8_4(rs));
            convolution.SetInput(allocIn);
            convolution.SetCoefficients(radius);
            convolution.ForEach(allocOut);

            // The result is copied back before the RenderScript context is destroyed, since the
            // allocations belong to that context.
            allocOut.CopyTo(finalBitmap);
            rs.Destroy();

            return finalBitmap;
        }

        public static XmlDocument LoadXML(string currentDict)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops Load from fetching external DTDs or entities. A null or empty
            // path returns null instead of an empty document, and load errors propagate.
            xmlDoc.XmlResolver = null;

            if (!string.IsNullOrEmpty(currentDict))
            {

                xmlDoc.Load(currentDict);
                return xmlDoc;
            }
            return null;
        }

        public static string GetIPAddress()
        {
            var nis = Java.Util.Collections.List(Java.Net.NetworkInterface.NetworkInterfaces);

            string ipAddress = "";

            foreach (Java.Net.NetworkInterface ni in nis)
            {
                // Contains matches any interface whose name includes eth0. The address of the last
                // entry with a broadcast address wins, which in Java excludes IPv6, and "" means
                // none was found.
                if (ni.Name.Contains("eth0"))
                {

                    // We get all interfaces
                    var iList =
                        ni.InterfaceAddresses;
                    foreach (Java.Net.InterfaceAddress address in iList)
                    {

                        // Is this the interface we are looking for
                        if (address.Broadcast != null)
                        {
                            ipAddress = address.Address.HostAddress;
                        }
                    }
                }
            }

            return ipAddress;
        }

        public static string GetPhoneNumber(Context c){

            TelephonyManager tMgr = (TelephonyManager)c.GetSystemService(Context.TelephonyService);
            // Line1Number can be null or empty when the SIM does not store the number, and a
            // missing service also gives null.
            string mPhoneNumber = tMgr?.Line1Number;


            return mPhoneNumber;
        }

        /// <summary>
        /// Date and time are written as digits whatever the device's formats, e.g.
        /// 20240131_0945_name.png.
        /// </summary>
        public static string GenerateFileNameForImage(string filename, string extension)
        {
            var guid = System.DateTime.Now.ToString("yyyyMMdd") + "_" + System.DateTime.Now.ToString("HHmm");
            // The extension is appended as given, so it must carry its own dot.
            return guid + "_" + filename + extension;
        }

        public static Bitmap BitmapFromBase64(string base64)
        {
            byte[] bitmapData = Base64.Decode(base64, Base64Flags.Default);
            // Base64.Decode throws on malformed text, and DecodeByteArray returns null when the
            // bytes are not an image it can read.
            Bitmap bitmap = BitmapFactory.DecodeByteArray(bitmapData, 0, bitmapData.Length);
            return bitmap;
        }

        /// <summary>
        /// Scans every phone contact and returns the last non-empty number of the one whose name
        /// is contactId.
        /// </summary>
        public static string GetPhoneNumberByContact(Context c, string contactId)
        {
            string phoneNumber = "";
            using (ICursor cursorPhone = c.ApplicationContext.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, null, null, null, null))
            {
                if (cursorPhone != null)
                {
                    while (cursorPhone.MoveToNext())
                    {
                        try
                        {
                            string name = cursorPhone.GetString(cursorPhone.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName));
                            string pno = cursorPhone.GetString(cursorPhone.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1));
                            // The name must equal contactId exactly, case-sensitively. A row whose
                            // column read throws is skipped. "" is returned when nothing matches
                            // or the query gives no cursor.
                            if (!string.IsNullOrEmpty(pno) && name == contactId)
                            {
                                phoneNumber = pno;
                            }
                            string[] nameArray = name.Split(' ');
                        }
                        catch (Exception)
                        {
                        }
                    }
                    cursorPhone.Close();
                }
            }
            return phoneNumber;
        }

        public static void SavePictureToDisk(string filename, byte[] imageData)
        {
            var dir = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads);
            var path = dir.AbsolutePath;
            // The file name is filename plus a yyyyMMddHHmmssfff timestamp and .jpg. The bytes are
            // written unchanged whatever their format, and a write error is only printed.
            var name = filename + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
            var pathToNewFile = System.IO.Path.Combine(path, name);
            try
            {
                System.IO.File.WriteAllBytes(pathToNewFile, imageData);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public static void SaveImageToGallery(byte[] bmp, Context context)
        {
            try
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
                {
                    var resolver = context.ContentResolver;
                    var contentValues = new ContentValues();
                    // The display name embeds DateTime.Now.ToString(), whose form depends on the
                    // current culture.
                    contentValues.Put(MediaStore.MediaColumns.DisplayName, "Image_" + System.DateTime.Now.ToString() + ".png");
                    contentValues.Put(MediaStore.MediaColumns.MimeType, "image/png");
                    contentValues.Put(MediaStore.MediaColumns.RelativePath, Android.OS.Environment.DirectoryPictures + Java.IO.File.Separator + "TestFolder");
                    var imageUri = resolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
                    using var outputStream = resolver.OpenOutputStream(imageUri);
                    var optTest = new BitmapFactory.Options
                    {
                        InJustDecodeBounds = true
                    };
                    var myBitmap = BitmapFactory.DecodeByteArray(bmp, 0, bmp.Length);
                    // The bytes are decoded and re-encoded as PNG; the quality value 100 is
                    // ignored for this lossless format. Any failure, including a null Uri or
                    // undecodable bytes, is swallowed.
                    myBitmap.Compress(Bitmap.CompressFormat.Png, 100, outputStream);
                    outputStream.Flush();
                    outputStream.Close();
                }
                else
                {
                    var inStream = BitmapFactory.DecodeByteArray(bmp, 0, bmp.Length);
                    // Before API 29, the legacy InsertImage call stores the bitmap, using the same
                    // text as both title and description.
                    var file = MediaStore.Images.Media.InsertImage(context.ContentResolver, inStream, "Image_" + System.DateTime.Now.ToString() + ".png", "Image_" + System.DateTime.Now.ToString() + ".png");
                    var my_uristring = Android.Net.Uri.Parse(file);
                }
            }
            catch (Exception)
            {
            }
        }

        public static bool IsOnline(Context context)
        {
            var connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            var netInfo = connectivityManager.ActiveNetworkInfo;
            // A network that is still connecting counts as online here, unlike
            // DroidClientInfo.GetInetConnection, which needs IsConnected.
            return netInfo != null && netInfo.IsConnectedOrConnecting;
        }
    }
}
