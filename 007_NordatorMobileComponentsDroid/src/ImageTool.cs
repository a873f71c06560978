namespace Nordator.Mobile.Components.Droid
{
    using Android.Graphics;

    /// <summary>
    /// Image file helpers.
    /// </summary>
    public static class ImageTool
    {
        /// <summary>
        /// The bitmap of an image file, or null when the file is missing or not an image.
        /// </summary>
        public static Bitmap DecodeFile(string path)
        {
            return BitmapFactory.DecodeFile(path);
        }

        /// <summary>
        /// Writes the image file scaled by scale (1 is full size) as JPEG of the given quality.
        /// </summary>
        public static void ResizeImageFile(string inFile, string outFile, float scale, int jpegQuality)
        {
            var bitmap = BitmapFactory.DecodeFile(inFile);
            var scaled = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);
            using (var stream = System.IO.File.Create(outFile))
                scaled.Compress(Bitmap.CompressFormat.Jpeg, jpegQuality, stream);
        }

        /// <summary>
        /// The bitmap of a drawable, mirrored top to bottom (flipVertical) and/or left to right
        /// (flipHorizontal).
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int resId, bool flipVertical, bool flipHorizontal)
        {
            var bitmap = BitmapFactory.DecodeResource(res, resId);
            if (!flipVertical && !flipHorizontal)
                return bitmap;
            var matrix = new Matrix();
            matrix.PreScale(flipHorizontal ? -1 : 1, flipVertical ? -1 : 1);
            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
        }
    }
}
