// Stand-in for Android (Mono.Android): Android.Graphics.Bitmap as an image file's content. The
// pixels are not decoded: a bitmap decoded from a file keeps the file's bytes and size, a scaled
// bitmap records the new size and keeps the same bytes, and Compress writes those bytes unchanged
// (whatever format and quality are asked for).
using System.IO;

namespace Android.Graphics
{
    public partial class Bitmap
    {
        public enum CompressFormat { Jpeg, Png, Webp }

        /// <summary>The encoded image the bitmap was decoded from; null for a bitmap made in code.</summary>
        internal byte[] Encoded;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(dstWidth, dstHeight) { Encoded = src.Encoded };
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (Encoded == null) return false;
            stream.Write(Encoded, 0, Encoded.Length);
            return true;
        }

        public void Recycle() { }
    }

    public static partial class BitmapFactory
    {
        static Bitmap WithFile(Bitmap bitmap, string pathName)
        {
            if (bitmap != null) bitmap.Encoded = File.ReadAllBytes(pathName);
            return bitmap;
        }
    }
}
