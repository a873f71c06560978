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
    }
}
