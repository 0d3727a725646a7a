using System;
using System.Net;
using Android.OS;
using Java.Net;
using Java.IO;

namespace Wellanor.Mobile.Droid.Action
{
    public class DownloadFileFromUrl : AsyncTask<string, string, string>
    {
        protected override string RunInBackground(params string[] @params)
        {
            int count;
            WebClient webClient = new WebClient();
            URL url = new URL(@params[0]);
            try
            {

                URLConnection connection = url.OpenConnection();
                connection.Connect();
                int length = connection.ContentLength;
                InputStream input = new BufferedInputStream(url.OpenStream(), 8192);

                OutputStream output = new FileOutputStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\test");

                byte[] data = new byte[1024];

                long total = 0;

                while ((count = input.Read(data)) != -1)
                {
                    total += count;

                    PublishProgress("" + (int)((total * 100) / length));

                    output.Write(data, 0, count);
                }

                output.Flush();

                output.Close();

                input.Close();
            }
            catch (Exception e) {
            }
            try
            {
                webClient.DownloadFileAsync(new Uri(url.ToString()), System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\test\\Test.apk");
                bool is_b = webClient.IsBusy;
            }
            catch (Exception e)
            {
            }
            return null;
        }
    }
}
