/*
 * Converts an RGBColor into an Android Color, with alpha defaulting to fully opaque.
 */
using Color = Android.Graphics.Color;

namespace Nordator.Mobile.Components.Droid
{
    public static class ColorProvider
    {
        public static Color FromRGB(RGBColor color, byte alpha = 0xFF)
        {
            return Color.Argb(alpha, color.R, color.G, color.B);
        }
    }
}
