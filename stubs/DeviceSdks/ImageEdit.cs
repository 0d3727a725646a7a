// Stand-in for the Plugin.ImageEdit SDK: image editing through SkiaSharp.
using System;
using SkiaSharp;

namespace Plugin.ImageEdit
{
    public static class CrossImageEdit
    {
        public static ImageEdit Current { get; } = new ImageEdit();
    }

    public class ImageEdit
    {
        public EditableImage CreateImage(byte[] data)
        {
            return new EditableImage(Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length)?.Skia ?? throw new ArgumentException("not an image"));
        }
    }

    public class EditableImage : IDisposable
    {
        private SKBitmap bitmap;

        internal EditableImage(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public EditableImage ToMonochrome()
        {
            var gray = new SKBitmap(bitmap.Width, bitmap.Height, SKColorType.Gray8, SKAlphaType.Opaque);
            using (var canvas = new SKCanvas(gray))
            using (var paint = new SKPaint())
            {
                canvas.Clear(SKColors.White);
                canvas.DrawBitmap(bitmap, 0, 0, paint);
            }
            bitmap.Dispose();
            bitmap = gray;
            return this;
        }

        public byte[] ToJpeg(int quality)
        {
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                return data.ToArray();
            }
        }

        public void Dispose()
        {
            bitmap?.Dispose();
            bitmap = null;
        }
    }
}
