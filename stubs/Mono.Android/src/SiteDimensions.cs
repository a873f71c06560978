// Stand-in for Android (Mono.Android): what the site-dimension screens use besides the basics:
// ViewFlipper, the calculator keyboard (Android.InputMethodServices), image scaling and flipping,
// the window's focus, animator end actions, Runnable.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Shows one child at a time (DisplayedChild); the others are Gone. Animations are not played.</summary>
    public class ViewAnimator : FrameLayout
    {
        int displayedChild;

        public ViewAnimator(Context context) : base(context) { }

        public ViewAnimator(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int DisplayedChild
        {
            get { return displayedChild; }
            set
            {
                displayedChild = value >= ChildCount ? 0 : value < 0 ? Math.Max(0, ChildCount - 1) : value;
                for (int i = 0; i < ChildCount; i++)
                    GetChildAt(i).Visibility = i == displayedChild ? ViewStates.Visible : ViewStates.Gone;
                RequestLayout();
            }
        }

        public View CurrentView { get { return GetChildAt(displayedChild); } }

        public int InAnimation { get; private set; }
        public int OutAnimation { get; private set; }

        /// <summary>
        /// Only the resource id is stored, unlike Android, which loads the animation and plays it
        /// when the displayed child changes.
        /// </summary>
        public void SetInAnimation(Context context, int resourceID) { InAnimation = resourceID; }

        public void SetOutAnimation(Context context, int resourceID) { OutAnimation = resourceID; }

        public void ShowNext() { DisplayedChild = displayedChild + 1; }

        public void ShowPrevious() { DisplayedChild = displayedChild - 1; }

        public override void AddView(View child, int index, ViewGroup.LayoutParams lp)
        {
            base.AddView(child, index, lp);
            child.Visibility = ChildCount == 1 ? ViewStates.Visible : ViewStates.Gone;
            if (ChildCount > 1 && index >= 0 && index <= displayedChild) DisplayedChild = displayedChild + 1;
        }
    }

    public class ViewFlipper : ViewAnimator
    {
        public ViewFlipper(Context context) : base(context) { }

        public ViewFlipper(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class ImageView
    {
        public enum ScaleType { Matrix, FitXy, FitStart, FitCenter, FitEnd, Center, CenterCrop, CenterInside }

        ScaleType scaleType = ScaleType.FitCenter;

        public bool AdjustViewBounds { get; private set; }

        public ScaleType GetScaleType() { return scaleType; }

        public void SetScaleType(ScaleType scaleType) { this.scaleType = scaleType; }

        public void SetAdjustViewBounds(bool adjustViewBounds) { AdjustViewBounds = adjustViewBounds; }
    }

    public partial class FrameLayout
    {
        public GravityFlags ForegroundGravity { get; private set; }

        public void SetForegroundGravity(GravityFlags foregroundGravity) { ForegroundGravity = foregroundGravity; }
    }

    public partial class PopupWindow
    {
        /// <summary>Raised when a showing popup is dismissed.</summary>
        public event EventHandler DismissEvent;
    }
}

namespace Android.Views
{
    public enum Keycode { Unknown = 0 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }

    public partial class KeyEvent
    {
        public KeyEventActions Action { get; private set; }
    }

    public partial class Window
    {
        public SoftInput SoftInputMode { get; private set; }

        /// <summary>The focused view of the window's views, null when none has focus.</summary>
        public View CurrentFocus { get { return Focused(DecorView); } }

        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

        static View Focused(View v)
        {
            if (v.IsFocused) return v;
            var g = v as ViewGroup;
            if (g != null)
                for (int i = 0; i < g.ChildCount; i++)
                {
                    var f = Focused(g.GetChildAt(i));
                    if (f != null) return f;
                }
            return null;
        }
    }

    public partial class ViewPropertyAnimator
    {
        /// <summary>
        /// The scale is set on the view at once here, whereas Android animates to it; SetDuration
        /// ignores its value and Start does nothing.
        /// </summary>
        public ViewPropertyAnimator ScaleX(float value) { view.ScaleX = value; return this; }
        public ViewPropertyAnimator ScaleY(float value) { view.ScaleY = value; return this; }
        public ViewPropertyAnimator SetDuration(long duration) { return this; }
        public void Start() { }

        /// <summary>The animation ends at once: the end action runs next on the main loop.</summary>
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable)
        {
            // The end action is posted at once, while Android runs it only when the animation
            // finishes.
            Android.App.Host.Post(runnable.Run);
            return this;
        }
    }
}

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4 }

    public partial class Paint
    {
        public Paint() { }

        /// <summary>
        /// Only the AntiAlias flag is kept; Android's Paint keeps every flag it is given, such as
        /// FilterBitmap and Dither.
        /// </summary>
        public Paint(PaintFlags flags) { AntiAlias = (flags & PaintFlags.AntiAlias) != 0; }

        public bool AntiAlias { get; set; }
    }

    public partial class Path
    {
        /// <summary>
        /// An empty body: Android closes the current contour here.
        /// </summary>
        public void Close() { }
    }

    public partial class Canvas
    {
        /// <summary>
        /// Nothing is drawn in this stub; each call only adds to DrawCount, unlike Android, which
        /// draws on the canvas.
        /// </summary>
        public void DrawPoint(float x, float y, Paint paint) { DrawCount++; }
        public void DrawPath(Path path, Paint paint) { DrawCount++; }
    }

    /// <summary>Keeps the scale (and the rotation, Results.cs); the stand-in's bitmaps have no pixels to move.</summary>
    public partial class Matrix : Java.Lang.Object
    {
        public float ScaleX { get; private set; } = 1f;
        public float ScaleY { get; private set; } = 1f;

        /// <summary>
        /// Only the scale factors are multiplied in, unlike Android, which pre-multiplies the whole
        /// matrix, so here the order of scaling and rotating is lost.
        /// </summary>
        public bool PreScale(float sx, float sy)
        {
            ScaleX *= sx;
            ScaleY *= sy;
            return true;
        }
    }

    public partial class Bitmap
    {
        /// <summary>The part of the source transformed by the matrix (a mirror keeps the size, a quarter turn swaps it), with the source's file content.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // x, y and filter are ignored in this stub, whereas Android crops the source at x and
            // y and can filter.
            if (m.Rotation % 180 != 0) { int w = width; width = height; height = w; }
            return new Bitmap((int)Math.Abs(width * m.ScaleX), (int)Math.Abs(height * m.ScaleY)) { Encoded = source.Encoded,
                MirroredLeftRight = source.MirroredLeftRight ^ m.ScaleX < 0, MirroredTopBottom = source.MirroredTopBottom ^ m.ScaleY < 0 };
        }

        /// <summary>The mirrors (negative matrix scales) the bitmap was made with, as its pixels would show them.</summary>
        public bool MirroredLeftRight { get; private set; }
        public bool MirroredTopBottom { get; private set; }
    }

    public static partial class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>Decodes the drawable's file; with InJustDecodeBounds only the size is given (in opts).</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            Bitmap bitmap;
            using (var s = System.IO.File.OpenRead(res.FindFile(id)))
                bitmap = DecodeStream(s);
            if (opts != null && bitmap != null)
            {
                opts.OutWidth = bitmap.Width;
                opts.OutHeight = bitmap.Height;
                if (opts.InJustDecodeBounds) return null;
            }
            return bitmap;
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) { return DecodeResource(res, id, null); }
    }
}

namespace Android.Util
{
    public static partial class Log
    {
        public static int Info(string tag, string msg) { Writer.WriteLine("I/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.InputMethodServices
{
    /// <summary>The keys of a keyboard xml (Resources/xml): each Key's android:codes and android:keyLabel.</summary>
    public class Keyboard : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public Keyboard(Context context, int xmlLayoutResId)
        {
            var doc = XDocument.Load(context.Resources.FindFile(xmlLayoutResId));
            // A Key without android:codes makes int.Parse throw here, whereas Android takes its
            // code from the first character of the label.
            Keys = doc.Descendants().Where(e => e.Name.LocalName == "Key").Select(e => new Key
            {
                Codes = ((string)e.Attribute(XName.Get("codes", AndroidNs)) ?? "").Split(',').Select(c => int.Parse(c.Trim(), CultureInfo.InvariantCulture)).ToArray(),
                Label = (string)e.Attribute(XName.Get("keyLabel", AndroidNs)),
            }).ToList();
        }

        public IList<Key> Keys { get; private set; }

        public class Key : Java.Lang.Object
        {
            public int[] Codes { get; set; }
            public string Label { get; set; }
        }
    }

    public class KeyboardView : View
    {
        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Keyboard Keyboard { get; set; }
        public bool PreviewEnabled { get; set; }
        public IOnKeyboardActionListener OnKeyboardActionListener { get; set; }

        /// <summary>
        /// The user taps the key with this label: the listener gets OnPress, OnKey (the key's first
        /// code and its codes) and OnRelease. A disabled keyboard or one without such key does nothing.
        /// </summary>
        public bool PerformKey(string label)
        {
            var key = Keyboard == null ? null : Keyboard.Keys.FirstOrDefault(k => k.Label == label);
            var l = OnKeyboardActionListener;
            if (key == null || l == null || !Enabled) return false;
            var primary = (Keycode)key.Codes[0];
            l.OnPress(primary);
            l.OnKey(primary, key.Codes.Select(c => (Keycode)c).ToArray());
            l.OnRelease(primary);
            return true;
        }

        public interface IOnKeyboardActionListener
        {
            void OnKey(Keycode primaryCode, Keycode[] keyCodes);
            void OnPress(Keycode primaryCode);
            void OnRelease(Keycode primaryCode);
            void OnText(Java.Lang.ICharSequence text);
            void SwipeDown();
            void SwipeLeft();
            void SwipeRight();
            void SwipeUp();
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action) { this.action = action; }

        public void Run() { action(); }
    }
}

namespace Android.Gestures
{
    /// <summary>Present so that the namespace exists for the callers' using directives.</summary>
    public class Gesture : Java.Lang.Object { }
}
