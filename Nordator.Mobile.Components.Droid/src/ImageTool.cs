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
        /// The image file the uri names, scaled so that its longer side is size pixels; null when
        /// the file is missing or not an image.
        /// </summary>
        public static Bitmap getThumbnail(Android.Content.Context context, Android.Net.Uri uri, int size)
        {
            var bitmap = BitmapFactory.DecodeFile(uri.Path);
            if (bitmap == null)
                return null;
            float scale = (float)size / System.Math.Max(bitmap.Width, bitmap.Height);
            return Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);
        }

        /// <summary>
        /// The picture's size in pixels times scale, as a rectangle at 0,0.
        /// </summary>
        public static RectF getImageRectF(Android.Content.Context context, Android.Net.Uri uri, float scale)
        {
            Bitmap bitmap;
            using (var stream = context.ContentResolver.OpenInputStream(uri))
                bitmap = BitmapFactory.DecodeStream(stream);
            return new RectF(0, 0, bitmap.Width * scale, bitmap.Height * scale);
        }

        /// <summary>
        /// An id made from the picture's content, so the same picture always gets the same id.
        /// </summary>
        public static string getPhotoId(Android.Content.Context context, Android.Net.Uri uri)
        {
            using (var stream = context.ContentResolver.OpenInputStream(uri))
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new System.Guid(md5.ComputeHash(stream)).ToString();
        }

        /// <summary>
        /// Turns the image file clockwise by degrees and writes it back as JPEG.
        /// </summary>
        public static void RotateImage(string path, int degrees)
        {
            var bitmap = BitmapFactory.DecodeFile(path);
            var matrix = new Matrix();
            matrix.PostRotate(degrees);
            var rotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
            using (var stream = System.IO.File.Create(path))
                rotated.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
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
