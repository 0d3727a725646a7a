// Stand-in for the Tesseract Android SDK (Tesseract, Tesseract.Droid): OCR through Debian's libtesseract.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using SkiaSharp;

namespace Tesseract
{
    public enum PageIteratorLevel { Block, Paragraph, Textline, Word, Symbol }

    public class Result
    {
        public string Text { get; set; }
    }
}

namespace Tesseract.Droid
{
    public enum AssetsDeployment { OncePerInitialization, OncePerVersion }

    public class TesseractApi : IDisposable
    {
        private const string Lib = "libtesseract.so.5";
        [DllImport(Lib)] private static extern IntPtr TessBaseAPICreate();
        [DllImport(Lib)] private static extern void TessBaseAPIDelete(IntPtr api);
        [DllImport(Lib)] private static extern int TessBaseAPIInit3(IntPtr api, byte[] datapath, byte[] language);
        [DllImport(Lib)] private static extern void TessBaseAPISetImage(IntPtr api, byte[] data, int width, int height, int bytesPerPixel, int bytesPerLine);
        [DllImport(Lib)] private static extern void TessBaseAPISetSourceResolution(IntPtr api, int ppi);
        [DllImport(Lib)] private static extern int TessBaseAPIRecognize(IntPtr api, IntPtr monitor);
        [DllImport(Lib)] private static extern IntPtr TessBaseAPIGetIterator(IntPtr api);
        [DllImport(Lib)] private static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr iterator, int level);
        [DllImport(Lib)] private static extern int TessResultIteratorNext(IntPtr iterator, int level);
        [DllImport(Lib)] private static extern void TessResultIteratorDelete(IntPtr iterator);
        [DllImport(Lib)] private static extern void TessDeleteText(IntPtr text);

        private IntPtr handle;
        private bool initialized;
        private bool recognized;

        /// <summary>
        /// The context and deployment are ignored, so unlike the Android SDK no tessdata is copied
        /// from the app's assets. Init must be given a folder that already holds the trained data.
        /// </summary>
        public TesseractApi(Android.Content.Context context, AssetsDeployment deployment)
        {
            handle = TessBaseAPICreate();
        }

        /// <summary>Takes the folder that holds tessdata/ (or the tessdata folder itself).</summary>
        public Task<bool> Init(string dataPath, string language)
        {
            if (dataPath == null)
                return Task.FromResult(false);
            var tessdata = Path.Combine(dataPath, "tessdata");
            initialized = TessBaseAPIInit3(handle, Utf8(Directory.Exists(tessdata) ? tessdata : dataPath), Utf8(language)) == 0;
            return Task.FromResult(initialized);
        }

        public Task<bool> SetImage(byte[] image)
        {
            recognized = false;
            if (!initialized)
                return Task.FromResult(false);
            using (var decoded = Android.Graphics.BitmapFactory.DecodeByteArray(image, 0, image.Length)?.Skia)
            {
                if (decoded == null)
                    return Task.FromResult(false);
                using (var gray = decoded.Copy(SKColorType.Gray8))
                {
                    TessBaseAPISetImage(handle, gray.Bytes, gray.Width, gray.Height, 1, gray.RowBytes);
                    TessBaseAPISetSourceResolution(handle, 300);
                }
            }
            recognized = TessBaseAPIRecognize(handle, IntPtr.Zero) == 0;
            return Task.FromResult(recognized);
        }

        public IEnumerable<Tesseract.Result> Results(Tesseract.PageIteratorLevel level)
        {
            var results = new List<Tesseract.Result>();
            var iterator = recognized ? TessBaseAPIGetIterator(handle) : IntPtr.Zero;
            if (iterator == IntPtr.Zero)
                return results;
            do
            {
                var text = TessResultIteratorGetUTF8Text(iterator, (int)level);
                if (text != IntPtr.Zero)
                {
                    results.Add(new Tesseract.Result { Text = Marshal.PtrToStringUTF8(text) });
                    TessDeleteText(text);
                }
            } while (TessResultIteratorNext(iterator, (int)level) != 0);
            TessResultIteratorDelete(iterator);
            return results;
        }

        private static byte[] Utf8(string value)
        {
            return System.Text.Encoding.UTF8.GetBytes(value + "\0");
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
                TessBaseAPIDelete(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        ~TesseractApi()
        {
            Dispose();
        }
    }
}
