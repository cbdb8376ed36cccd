// Stands in for Xamarin.Android's Mono.Android; hands on to SkiaSharp, Android's own graphics engine.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg, Png, Webp }

        internal readonly SKBitmap Skia;

        internal Bitmap(SKBitmap skia) { Skia = skia; }

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        public void Recycle() => Skia.Dispose();

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            var scaled = src.Skia.Resize(new SKImageInfo(dstWidth, dstHeight, src.Skia.ColorType, src.Skia.AlphaType), sampling);
            return scaled == null ? null : new Bitmap(scaled);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var skFormat = format == CompressFormat.Png ? SKEncodedImageFormat.Png
                : format == CompressFormat.Webp ? SKEncodedImageFormat.Webp : SKEncodedImageFormat.Jpeg;
            using var data = Skia.Encode(skFormat, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length <= 0) return null;
            using var skData = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length));
            using var codec = SKCodec.Create(skData);
            var skia = codec == null ? null : SKBitmap.Decode(codec);
            return skia == null ? null : new Bitmap(skia);
        }
    }
}
