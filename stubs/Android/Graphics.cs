// Stand-in for Android.Graphics' Bitmap, BitmapFactory, Color and GradientDrawable, decoding, scaling and encoding with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap
    {
        readonly SKBitmap bitmap;

        internal Bitmap(SKBitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public int Width => bitmap.Width;

        public int Height => bitmap.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Low : SKFilterQuality.None));
        }

        /// <summary>
        /// Frees the pixels; the bitmap can't be used after.
        /// </summary>
        public void Recycle()
        {
            bitmap.Dispose();
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKData data = bitmap.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            public static readonly CompressFormat Webp = new CompressFormat(SKEncodedImageFormat.Webp);

            internal readonly SKEncodedImageFormat Format;

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Null when the bytes are no image it can decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            SKBitmap bitmap = SKBitmap.Decode(new System.ReadOnlySpan<byte>(data, offset, length));
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }

    public struct Color
    {
        readonly uint argb;

        public Color(uint argb)
        {
            this.argb = argb;
        }

        public static Color Transparent => new Color(0x00000000);

        public static Color White => new Color(0xFFFFFFFF);

        public int ToArgb() => unchecked((int)argb);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }

    public class GradientDrawable : Drawable
    {
        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        /// <summary>
        /// Unlike Android, which draws a border of this width and color, this stub only stores the
        /// two values.
        /// </summary>
        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
