using System;
using System.Net;
using Android.OS;
using Java.Net;
using Java.IO;

namespace Wellanor.Mobile.Droid.Action
{
    public class DownloadFileFromUrl : AsyncTask<string, string, string>
    {
        /// <summary>
        /// Downloads into the Download folder and returns the file's path, or null when the
        /// download failed.
        /// </summary>
        protected override string RunInBackground(params string[] @params)
        {
            int count;
            using WebClient webClient = new WebClient();
            URL url = new URL(@params[0]);
            string path = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath, "Test.apk");
            InputStream input = null;
            OutputStream output = null;
            try
            {

                URLConnection connection = url.OpenConnection();
                connection.Connect();
                int length = connection.ContentLength;
                // Reads through the connection opened above, so closing the input releases it.
                input = new BufferedInputStream(connection.InputStream, 8192);

                output = new FileOutputStream(path);

                byte[] data = new byte[1024];

                long total = 0;

                while ((count = input.Read(data)) != -1)
                {
                    total += count;

                    // Without a known length (-1 or 0) no progress is published.
                    if (length > 0)
                        PublishProgress("" + (int)((total * 100) / length));

                    output.Write(data, 0, count);
                }

                output.Flush();

                return path;
            }
            catch (Exception e) {
            }
            finally
            {
                output?.Close();

                input?.Close();
            }
            // Only after a failed download above: the web client tries once more, into the same file.
            try
            {
                webClient.DownloadFile(new Uri(url.ToString()), path);
                bool is_b = webClient.IsBusy;
                return path;
            }
            catch (Exception e)
            {
            }
            return null;
        }
    }
}
