namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Extra keys of the selection editor (EditSelectionActivity): the picture's GUID and the
    /// rectangle in picture pixels, given to it and returned by it.
    /// </summary>
    public static class ArgKeys
    {
        public const string ARG_IMAGE = "image";
        public const string ARG_X = "x";
        public const string ARG_Y = "y";
        public const string ARG_WIDTH = "width";
        public const string ARG_HEIGHT = "height";
    }
}
