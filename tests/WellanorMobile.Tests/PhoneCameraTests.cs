using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using AndroidHost;
using SkiaSharp;
using Unity;
using Wellanor.Mobile.Droid.Medias;
using Wellanor.Mobile.Model;
using Wellanor.Mobile.UI.Medias;
using Xunit;
using static WellanorMobile.Tests.PhoneFixture;
using Bitmap = Android.Graphics.Bitmap;

namespace WellanorMobile.Tests
{
    /// <summary>
    /// All tests in the "phone" collection share one fixture, so they run one after another against
    /// the same launcher and host state.
    /// </summary>
    [Collection("phone")]
    public class PhoneCameraTests
    {
        readonly PhoneFixture phone;
        public PhoneCameraTests(PhoneFixture phone) { this.phone = phone; }

        const string Size = "#ref|A12#maxwidth|200#maxheight|200";

        /// <summary>
        /// Logs a new driver in with two camera apps installed, runs the job from a reset counter,
        /// logs out, waits while the queue is sent and returns the pictures the office receives.
        /// </summary>
        List<QueueMessage> Run(System.Action job)
        {
            // A fresh driver per run lets the received messages be filtered by owner, so pictures
            // from other tests never count.
            var login = phone.Server.AddDriver();
            var apps = new[] { "net.sourceforge.opencamera", "com.horner.eazybreezycamera" }
                .Select(p => new InstalledApp { Package = p, Label = p, Actions = { Android.Provider.MediaStore.ActionImageCapture } }).ToList();
            Host.Apps.AddRange(apps);
            try
            {
                phone.Login(login);
                // The counter is reset so the numbered containers on the page start again at this
                // run's first picture.
                Launcher.Command("notify #action|camera#func|resetCounter");
                job();
            }
            finally
            {
                // The queue is sent on logout. Waiting until mobility is no longer initialized
                // ensures the office has everything before it is read below.
                phone.Logout();
                Host.WaitFor(() => !Launcher.App.Mobility.IsInitialized);
                // This removes only the two apps added by this run, even if the job throws.
                Host.Apps.RemoveAll(apps.Contains);
            }
            // Only media messages from this run's driver are returned. Cancelled captures add
            // none, so the count equals the number of accepted pictures.
            return phone.Server.Transfer(phone.Server.Office).Receive().Messages
                .Where(m => m.Owner?.Name == login.Username && m.MessageType.Name == Media.MESSAGETYPENAME).ToList();
        }

        /// <summary>Notifies a camera func, answers the camera app and returns what was printed.</summary>
        static string Take(string func, string answer)
        {
            // The log position is taken before notifying, so the returned text holds only what
            // this capture printed.
            int mark = Host.Log.Count;
            Launcher.Command("notify #action|camera#func|" + func);
            // The answer is given only once the camera intent is pending; answering earlier would
            // have no request to go to.
            Assert.True(Host.WaitFor(() => Host.Pending != null));
            Launcher.Command("answer " + answer);
            return Since(mark);
        }

        static string Jpeg(int width, int height, Action<SKCanvas> draw, int orientation = 1)
        {
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            using (var canvas = new SKCanvas(bitmap.Skia))
            {
                canvas.Clear(SKColors.White);
                draw(canvas);
            }
            var jpeg = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 95, jpeg);
            // This APP1 Exif segment carries the orientation byte. The camera's input is then read
            // as needing that turn.
            byte[] data = jpeg.ToArray(), exif = { 0xFF, 0xE1, 0, 34, 0x45, 0x78, 0x69, 0x66, 0, 0, 0x49, 0x49, 0x2A, 0, 8, 0, 0, 0, 1, 0, 0x12, 1, 3, 0, 1, 0, 0, 0, (byte)orientation, 0, 0, 0, 0, 0, 0, 0 };
            string file = Path.Combine(Host.DataDirectory, Guid.NewGuid().ToString("N") + ".jpg");
            // The segment goes right after the first two bytes, the JPEG start marker, so the file
            // still decodes as a JPEG.
            File.WriteAllBytes(file, data.Take(2).Concat(exif).Concat(data.Skip(2)).ToArray());
            return file;
        }

        /// <summary>400x300, white with a mid-gray top-left quarter.</summary>
        static string Photo(int orientation = 1) => Jpeg(400, 300, c => c.DrawRect(0, 0, 200, 150, new SKPaint { Color = new SKColor(128, 128, 128) }), orientation);

        static SKBitmap Picture(string printed, string pattern)
        {
            // This takes the base64 text after the given prefix up to the closing quote of the
            // JavaScript string.
            return SKBitmap.Decode(Convert.FromBase64String(Regex.Match(printed, pattern + "base64,([^']+)'").Groups[1].Value));
        }

        [Fact]
        public void PictureIsScaledTurnedStampedSharpenedQueuedAndSavedToTheGallery()
        {
            // Orientation 6 turns the 400x300 photo to 300x400. The 200 limit then halves it to
            // 150x200, and the gray quarter lands at x 75–150, y 0–100.
            string photo = Photo(6), gallery = Path.Combine(Host.DataDirectory, "sdcard", "Pictures", "TestFolder");
            // The start is one second early so a coarse file timestamp on the saved gallery
            // picture still counts as new.
            var start = DateTime.UtcNow.AddSeconds(-1);
            string first = null, second = null, cancelled = null;
            var sent = Run(() =>
            {
                first = Take("picture" + Size, "ok image=" + photo);
                second = Take("picture" + Size, "ok image=" + photo);
                cancelled = Take("picture" + Size, "cancel");
            });

            Assert.Contains("[intent] android.media.action.IMAGE_CAPTURE output=file://", first);
            Assert.Contains("[js] PictureReceived('A12,data:image/jpg;base64,", first);
            // The second picture goes to the second container because the counter was reset in
            // Run.
            Assert.Contains("[js] document.getElementById('containerImg2').style.visibility='visible'", second);
            using (var picture = Picture(second, @"PictureReceived\('A12,data:image/jpg;"))
            {
                Assert.Equal((150, 200), (picture.Width, picture.Height));
                // The turned gray quarter is still mid-gray here.
                Assert.InRange(picture.GetPixel(112, 60).Red, 110, 150);
                Assert.InRange(picture.GetPixel(37, 150).Red, 240, 255);
                // Sharpening darkens the gray/white edge near x 75 well below both sides.
                Assert.InRange(Enumerable.Range(74, 4).Min(x => picture.GetPixel(x, 60).Red), 0, 60);
                // The stamp shows as red pixels somewhere in rows 10–34.
                Assert.Contains(Enumerable.Range(0, 150).SelectMany(x => Enumerable.Range(10, 25).Select(y => picture.GetPixel(x, y))), c => c.Red > 200 && c.Green < 80);
            }
            Assert.DoesNotContain("[js]", cancelled);
            // There are two accepted pictures; the cancelled one queues nothing.
            Assert.Equal(2, sent.Count);
            Assert.All(sent, m => Assert.Contains("<ref>A12</ref>", m.Data));
            Assert.Contains(Directory.GetFiles(gallery, "*.png"), f => File.GetLastWriteTimeUtc(f) >= start);
        }

        [Fact]
        public void BrandPicturesTellThePageAndComeBackFromTheCacheOtherVariantsAndTransfersAreOnlyQueued()
        {
            string photo = Photo(), brand = null, line = null, cancelled = null, cache = null, brand11 = null, test = null;
            var manager = (DroidMediaManager)Launcher.App.Container.Resolve<IMediaManager>();
            var sent = Run(() =>
            {
                brand = Take("pictureBrand" + Size + "#documenttype|POD", "ok image=" + photo);
                line = Take("pictureBrandLine" + Size + "#documenttype|POD#orderLineNo|7", "ok image=" + photo);
                cancelled = Take("pictureBrandLine" + Size + "#documenttype|POD#orderLineNo|8", "cancel");
                int mark = Host.Log.Count;
                Launcher.Command("notify #action|camera#func|cache#ref|A12#documenttype|POD");
                cache = Since(mark);
                brand11 = Take("pictureBrand11" + Size + "#documenttype|POD", "ok image=" + photo);
                test = Take("pictureBrandTest" + Size + "#documenttype|POD", "ok image=" + photo);
                // The quality func changes the manager's default, so it is put back to 90 even if
                // the capture fails, or later captures would shrink too.
                try { Take("pcitureQuality" + Size + "#quality|10", "ok image=" + photo); }
                finally { manager.DEFAULT_QUALITY = 90; }
                Launcher.Command("notify #action|camera#func|transferPicture#blob|data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(photo)));
                // Passing an empty string makes the handler send what the transferPicture func
                // held; the wait bounds it at five seconds.
                Assert.True(Launcher.App.Container.Resolve<Wellanor.Mobile.UI.Action.IActionHandler>().OnTransferPicture("").Wait(5000));
            });

            Assert.Contains("output=file://" + Path.Combine(Host.DataDirectory, "sdcard", "Pictures", "Image_"), brand);
            Assert.Contains("[js] document.getElementById('img01').src ='data:image/jpg;base64,", brand);
            Assert.Contains("[js] validate('True', 'POD')", brand);
            Assert.Contains("[js] document.getElementById('img02').src ='data:image/jpg;base64,", line);
            Assert.Contains("[js] validate('False', 'POD')", cancelled);
            Assert.Contains("img01", cache);
            Assert.Contains("img02", cache);
            // Variant 11 and the test variant each pick one of the two installed camera apps, and
            // neither prints to the page.
            Assert.Contains("IMAGE_CAPTURE package=net.sourceforge.opencamera output=", brand11);
            Assert.Contains("IMAGE_CAPTURE package=com.horner.eazybreezycamera", test);
            Assert.DoesNotContain("[js]", brand11 + test);
            Assert.Equal(6, sent.Count);
            // A brand picture without a line number carries an empty orderLineNo.
            Assert.Equal(new[] { "", "7" }, sent.Take(2).Select(m => Regex.Match(m.Data, "<orderLineNo>([^<]*)<").Groups[1].Value));
            var data = sent.Select(m => Convert.FromBase64String(Regex.Match(m.Data, "<data>(.*)</data>").Groups[1].Value)).ToList();
            // Index 4 is the quality-10 capture and index 2 the default-quality one of the same
            // photo.
            Assert.True(data[4].Length < data[2].Length / 2);
            // The transferred blob is queued byte for byte, unconverted.
            Assert.Equal(File.ReadAllBytes(photo), data[5]);
        }

        [Fact]
        public void OnAndroid10ThePhotoComesBackAndAnEmptyCaptureOrAMissingCameraEndsTheRequest()
        {
            string photo = Jpeg(320, 240, c => { }), empty = null, missing = null;
            var sent = Run(() =>
            {
                try
                {
                    // On level 29 both the plain and the variant-11 capture still pass an output
                    // file, and the photo comes back.
                    Host.SdkLevel = 29;
                    Assert.Contains("output=", Take("picture" + Size, "ok image=" + photo));
                    Assert.Contains("output=", Take("pictureBrand11" + Size + "#documenttype|POD", "ok image=" + photo));
                    Host.SdkLevel = 28;
                    // An "ok" without an image on level 28 ends the brand request with validate
                    // False.
                    empty = Take("pictureBrand" + Size + "#documenttype|POD", "ok");
                }
                finally { Host.SdkLevel = 30; }
                // With its camera app gone the test variant opens nothing, and no request stays
                // pending.
                Host.Apps.RemoveAll(a => a.Package == "com.horner.eazybreezycamera");
                missing = Launcher.Command("notify #action|camera#func|pictureBrandTest" + Size + "#documenttype|POD");
            });

            // Only the two level-29 captures are queued. Both keep the photo's own 320x240.
            Assert.Equal(new[] { (320, 240), (320, 240) }, sent.Select(m =>
            {
                using (var picture = SKBitmap.Decode(Convert.FromBase64String(Regex.Match(m.Data, "<data>(.*)</data>").Groups[1].Value)))
                    return (picture.Width, picture.Height);
            }));
            Assert.Contains("[js] validate('False', 'POD')", empty);
            Assert.DoesNotContain("[dialog]", missing);
            Assert.Null(Host.Pending);
        }

        [Fact]
        public void OcrShowsTheMonochromePictureAndWritesTheReadTextToThePage()
        {
            string word = Jpeg(900, 300, c => c.DrawText("Rechnung", 40, 190, new SKFont(SKTypeface.FromFile("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"), 110), new SKPaint { Color = SKColors.Black }));
            string ocr = null, dialog = null, taken = null;
            Run(() =>
            {
                int start = Host.Log.Count;
                ocr = Take("ocr", "ok image=" + word);
                // The monochrome picture is printed later than the capture answer, so the log is
                // reread from the start mark until it appears.
                Assert.True(Host.WaitFor(() => (ocr = Since(start)).Contains("getElementById('image')")));
                string blob = Regex.Match(ocr, "getElementById\\('image'\\).src ='([^']+)'").Groups[1].Value;
                Launcher.Command("notify #action|camera#func|execOcr#picBlob|" + blob);
                Assert.True(Host.WaitFor(() => (dialog = Host.Screen()).Contains("Code erkannt")));
                int mark = Host.Log.Count;
                Launcher.Command("press Übernehmen");
                taken = Since(mark);
                // A blob this short still opens the dialog, with no recognized text.
                Browser.View.CallInterface("Xamarin", "Notify", "#action|camera#func|execOcr#picBlob|data:image/jpeg;base64,AAAA");
                Assert.True(Host.WaitFor(() => Host.Screen().Contains("[dialog] : Code erkannt:  [")));
                Launcher.Command("press Wiederholen");
            });

            using (var picture = Picture(ocr, @"getElementById\('image'\).src ='data:image/jpeg;"))
            {
                // 900x300 is scaled to width 1000; 300·1000/900 = 333.3, giving 333.
                Assert.Equal((1000, 333), (picture.Width, picture.Height));
                // Near-equal red and green along a row shows the picture was made gray.
                Assert.All(Enumerable.Range(0, 300).Select(x => picture.GetPixel(x, 20)), c => Assert.True(Math.Abs(c.Red - c.Green) < 8));
            }
            Assert.Contains("[dialog] : Code erkannt: Rechnung", dialog);
            Assert.Contains("[js] document.getElementById('ocrId').textContent = 'Rechnung", taken);
        }
    }
}
