// Stand-in for Android (Mono.Android): Android.Graphics.Bitmap as an image file's content. The
// pixels are not decoded: a bitmap decoded from a file keeps the file's bytes and size, a scaled
// bitmap records the new size and keeps the same bytes, and Compress writes those bytes unchanged
// (whatever format and quality are asked for). A bitmap made in code (Canvas drawing is not
// rendered) is written as a blank image file of its size: a GIF whose screen is the bitmap's size.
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
            var bytes = Encoded ?? new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, (byte)Width, (byte)(Width >> 8), (byte)Height, (byte)(Height >> 8),
                0x80, 0, 0, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0, 0x3B };
            stream.Write(bytes, 0, bytes.Length);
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
