// Stand-in for Android (Mono.Android): Android.Graphics. Drawing calls are accepted and not rendered.
using System;
using System.IO;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public static Color Argb(int a, int r, int g, int b) { return new Color(r, g, b, a); }

        public int ToArgb() { return (A << 24) | (R << 16) | (G << 8) | B; }

        public static bool operator ==(Color a, Color b) { return a.ToArgb() == b.ToArgb(); }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color && (Color)o == this; }
        public override int GetHashCode() { return ToArgb(); }
        public override string ToString() { return "#" + ((uint)ToArgb()).ToString("X8"); }

        public static Color Transparent { get { return new Color(255, 255, 255, 0); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color LightGreen { get { return new Color(144, 238, 144); } }
        public static Color LightSlateGray { get { return new Color(119, 136, 153); } }
    }

    public class PointF : Java.Lang.Object
    {
        public float X, Y;

        public PointF() { }

        public PointF(float x, float y) { X = x; Y = y; }

        public override string ToString() { return "PointF(" + X + ", " + Y + ")"; }
    }

    public class Point : Java.Lang.Object
    {
        public int X, Y;

        public Point() { }

        public Point(int x, int y) { X = x; Y = y; }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;

        public Rect() { }

        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Width() { return Right - Left; }
        public int Height() { return Bottom - Top; }
        public int CenterX() { return (Left + Right) >> 1; }
        public int CenterY() { return (Top + Bottom) >> 1; }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF() { }

        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public float Width() { return Right - Left; }
        public float Height() { return Bottom - Top; }
        public float CenterX() { return (Left + Right) / 2; }
        public float CenterY() { return (Top + Bottom) / 2; }
    }

    public partial class Path : Java.Lang.Object
    {
        /// <summary>
        /// Both calls are ignored, so the path stays empty, while on Android each one adds to the
        /// path's outline.
        /// </summary>
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Darken, Lighten, Multiply, Screen, Add, Overlay }
    }

    public partial class Paint : Java.Lang.Object
    {
        public enum Align { Left, Center, Right }

        public enum Style { Fill, Stroke, FillAndStroke }

        public Color Color { get; set; } = Color.Black;
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;
        public Align TextAlign { get; set; }
        public Style PaintStyle { get; private set; }

        public int Alpha
        {
            get { return Color.A; }
            set { var c = Color; c.A = (byte)value; Color = c; }
        }

        public void SetStyle(Style style) { PaintStyle = style; }

        /// <summary>Width of the text: half the text size per character (no real font on the host).</summary>
        public float MeasureText(string text) { return (text ?? "").Length * TextSize * 0.5f; }
    }

    /// <summary>Accepts drawing calls and counts them; nothing is rendered.</summary>
    public partial class Canvas : Java.Lang.Object
    {
        public Canvas() { }

        public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; }

        internal Canvas(int width, int height) { Width = width; Height = height; }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int DrawCount { get; private set; }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { DrawCount++; }
        public void DrawText(string text, float x, float y, Paint paint) { DrawCount++; }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { DrawCount++; }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { DrawCount++; }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { DrawCount++; }
        public void DrawTextOnPath(string text, Path path, float hOffset, float vOffset, Paint paint) { DrawCount++; }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { DrawCount++; }
    }

    public partial class Bitmap : Java.Lang.Object
    {
        public enum Config { Alpha8, Rgb565, Argb4444, Argb8888 }

        internal Bitmap(int width, int height) { Width = width; Height = height; }

        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// The config is ignored and the size is not checked, while Android keeps the config and
        /// throws IllegalArgumentException when width or height is not above 0.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap(width, height); }
    }

    /// <summary>Reads the image size from a PNG, JPEG, GIF or BMP header; the pixels are not decoded.</summary>
    public static partial class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName)) return null;
            using (var s = File.OpenRead(pathName))
                return WithFile(DecodeStream(s), pathName);
        }

        public static Bitmap DecodeStream(Stream s)
        {
            var r = new BinaryReader(s);
            var h = r.ReadBytes(26);
            if (h.Length >= 24 && h[0] == 0x89 && h[1] == 'P')
                return new Bitmap(BE(h, 16, 4), BE(h, 20, 4));
            if (h.Length >= 10 && h[0] == 'G' && h[1] == 'I')
                return new Bitmap(h[6] | h[7] << 8, h[8] | h[9] << 8);
            if (h.Length >= 26 && h[0] == 'B' && h[1] == 'M')
                return new Bitmap(BitConverter.ToInt32(h, 18), Math.Abs(BitConverter.ToInt32(h, 22)));
            if (h.Length >= 4 && h[0] == 0xFF && h[1] == 0xD8)
            {
                s.Position = 2;
                while (s.Position < s.Length)
                {
                    if (r.ReadByte() != 0xFF) continue;
                    int marker = r.ReadByte();
                    if (marker == 0xFF) { s.Position--; continue; }
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) continue;
                    var len = r.ReadBytes(2);
                    int size = len[0] << 8 | len[1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        var f = r.ReadBytes(5);
                        return new Bitmap(BE(f, 3, 2), BE(f, 1, 2));
                    }
                    s.Position += size - 2;
                }
            }
            return null;
        }

        static int BE(byte[] b, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = v << 8 | b[at + i];
            return v;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>The resource id the drawable was loaded from, 0 when made in code.</summary>
        public int ResourceId { get; internal set; }

        public Color? ColorFilter { get; private set; }

        /// <summary>Resource art is 48 dp square on the stand-in; -1 when the drawable has no size.</summary>
        public virtual int IntrinsicWidth { get { return ResourceId == 0 ? -1 : (int)(48 * Android.Content.Res.Resources.System.DisplayMetrics.Density); } }
        public virtual int IntrinsicHeight { get { return IntrinsicWidth; } }

        public Drawable Mutate() { return this; }

        /// <summary>
        /// Only the color is kept and the mode is dropped, while Android applies a PorterDuff color
        /// filter in that mode when the drawable is drawn.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { ColorFilter = color; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; private set; }

        public override int IntrinsicWidth { get { return Bitmap.Width; } }
        public override int IntrinsicHeight { get { return Bitmap.Height; } }
    }
}
