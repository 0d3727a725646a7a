// Stand-in for the ZXing.Mobile camera scanner: decodes, with ZXing.Net, the image file the launcher shows the camera.
using System;
using System.Threading.Tasks;
using SkiaSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        private static readonly object gate = new object();
        private static TaskCompletionSource<Result> pending;
        private TaskCompletionSource<Result> scan;

        public static void Initialize(Android.App.Application application)
        {
        }

        public bool UseCustomOverlay { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public string CancelButtonText { get; set; }
        public string FlashButtonText { get; set; }

        /// <summary>Opens the camera and waits until it sees a code (the result) or is cancelled (null).</summary>
        public Task<Result> Scan()
        {
            lock (gate)
            {
                pending?.TrySetResult(null);
                pending = scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            // The overlay texts are only printed. UseCustomOverlay is never read, so no camera
            // view or overlay appears.
            Console.WriteLine($"[Kamera-Scanner] {TopText} | {BottomText} | [{CancelButtonText}] [{FlashButtonText}]");
            return scan.Task;
        }

        public void Cancel()
        {
            scan?.TrySetResult(null);
        }

        /// <summary>Launcher hook: shows the open camera an image file. True when a scan was waiting and a code was read from it.</summary>
        public static bool ShowImage(string path)
        {
            TaskCompletionSource<Result> waiting;
            lock (gate)
                waiting = pending;
            if (waiting == null || waiting.Task.IsCompleted)
                return false;
            var result = Decode(path);
            return result != null && waiting.TrySetResult(result);
        }

        /// <summary>Launcher hook: the cancel button of the open camera. True when a scan was waiting.</summary>
        public static bool CancelScan()
        {
            lock (gate)
                return pending != null && pending.TrySetResult(null);
        }

        /// <summary>The camera sees the image with a white margin around it, as a code on paper or a screen is seen.</summary>
        private static Result Decode(string path)
        {
            byte[] data = System.IO.File.ReadAllBytes(path);
            using (var decoded = Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length))
            {
                if (decoded == null)
                    return null;
                int margin = Math.Max(decoded.Width, decoded.Height) / 10;
                using (var rgba = new SKBitmap(decoded.Width + 2 * margin, decoded.Height + 2 * margin, SKColorType.Rgba8888, SKAlphaType.Premul))
                using (var canvas = new SKCanvas(rgba))
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(decoded.Skia, margin, margin);
                    var reader = new BarcodeReaderGeneric { AutoRotate = true };
                    reader.Options.TryHarder = true;
                    return reader.Decode(rgba.Bytes, rgba.Width, rgba.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
                }
            }
        }
    }
}
