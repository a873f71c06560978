// Stand-in for Android (Mono.Android): the rest of Android.Views (touch events, gestures, inflater,
// window) and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Touch events keep their fingers in screen coordinates, plus an offset that each parent
    /// shifts before passing the event on. The gesture detectors read these events and call their
    /// listeners, and LayoutInflater builds view trees from layout XML.
    /// </summary>
    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6,
        Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8,
        Pointer1Down = 5, Pointer2Down = 261, Pointer3Down = 517, Pointer1Up = 6, Pointer2Up = 262, Pointer3Up = 518
    }

    public enum MetaState { None = 0 }

    public class MotionEvent : Java.Lang.Object
    {
        PointF[] pointers;
        float offsetX, offsetY;

        MotionEvent() { }

        /// <summary>
        /// metaState is ignored here, while Android stores it in the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaState metaState)
        {
            return Obtain(downTime, eventTime, action, new PointF(x, y));
        }

        /// <summary>
        /// A stand-in host's touch with several fingers, in screen coordinates (pointer index order).
        /// For PointerDown/PointerUp, Action carries the index of the finger in its second byte.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, params PointF[] pointers)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, pointers = pointers.Select(p => new PointF(p.X, p.Y)).ToArray() };
        }

        public static MotionEvent Obtain(MotionEvent other)
        {
            return new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, pointers = other.pointers, offsetX = other.offsetX, offsetY = other.offsetY };
        }

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
        public int ActionIndex { get { return ((int)Action & 0xff00) >> 8; } }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public int PointerCount { get { return pointers.Length; } }
        public float RawX { get { return pointers[0].X; } }
        public float RawY { get { return pointers[0].Y; } }

        public float GetX() { return GetX(0); }
        public float GetY() { return GetY(0); }
        public float GetX(int pointerIndex) { return pointers[pointerIndex].X + offsetX; }
        public float GetY(int pointerIndex) { return pointers[pointerIndex].Y + offsetY; }

        public void OffsetLocation(float deltaX, float deltaY) { offsetX += deltaX; offsetY += deltaY; }

        public override string ToString() { return "MotionEvent { action=" + Action + ", x=" + GetX() + ", y=" + GetY() + " }"; }
    }

    /// <summary>Applies each property at once (the stand-in does not animate).</summary>
    public partial class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public ViewPropertyAnimator Rotation(float value) { view.Rotation = value; return this; }
        public ViewPropertyAnimator TranslationX(float value) { view.TranslationX = value; return this; }
        public ViewPropertyAnimator TranslationY(float value) { view.TranslationY = value; return this; }
        public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }
    }

    /// <summary>
    /// Only OnDown, OnScroll and double taps are reported; Android's detector also reports single
    /// taps, long presses and flings.
    /// </summary>
    public class GestureDetector : Java.Lang.Object
    {
        public const int DoubleTapTimeout = 300;

        readonly IOnGestureListener listener;
        MotionEvent lastDown, lastMove;
        bool moved;

        public GestureDetector(IOnGestureListener listener) { this.listener = listener; }

        public GestureDetector(Context context, IOnGestureListener listener) : this(listener) { }

        public event EventHandler<DoubleTapEventArgs> DoubleTap;

        /// <summary>Two taps (no movement) whose downs are within DoubleTapTimeout make a double tap.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    bool handled = false;
                    if (lastDown != null && !moved && e.EventTime - lastDown.EventTime <= DoubleTapTimeout)
                    {
                        lastDown = null;
                        var h = DoubleTap;
                        if (h != null) { var a = new DoubleTapEventArgs(true, e); h(this, a); handled = a.Handled; }
                        var l = listener as IOnDoubleTapListener;
                        if (l != null) handled |= l.OnDoubleTap(e);
                        return handled;
                    }
                    lastDown = e;
                    lastMove = null;
                    moved = false;
                    return listener.OnDown(e);
                case MotionEventActions.Move:
                    // Movement counts once the summed x and y distance passes a fixed 16 pixels,
                    // whereas Android compares the straight-line distance with a touch slop that
                    // scales with screen density.
                    if (lastDown != null && Math.Abs(e.GetX() - lastDown.GetX()) + Math.Abs(e.GetY() - lastDown.GetY()) > 16) moved = true;
                    if (lastDown == null || !moved || e.PointerCount > 1) break;
                    var from = lastMove ?? lastDown;
                    lastMove = e;
                    return listener.OnScroll(lastDown, e, from.GetX() - e.GetX(), from.GetY() - e.GetY());
                case MotionEventActions.PointerDown:
                    moved = true;
                    break;
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
        }

        public interface IOnDoubleTapListener
        {
            bool OnDoubleTap(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnDoubleTap(MotionEvent e) { return false; }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
        }

        public class DoubleTapEventArgs : EventArgs
        {
            public DoubleTapEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }
    }

    /// <summary>
    /// Follows two or more fingers: the scale begins at the first move that changes their span and
    /// ends when a finger lifts. ScaleFactor is the span now over the span at the previous event.
    /// </summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        float prevSpan, currSpan;
        bool inProgress;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { this.listener = listener; }

        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float ScaleFactor { get { return prevSpan > 0 ? currSpan / prevSpan : 1f; } }
        public bool IsInProgress { get { return inProgress; } }

        public bool OnTouchEvent(MotionEvent e)
        {
            var a = e.ActionMasked;
            bool ending = a == MotionEventActions.PointerUp || a == MotionEventActions.Up || a == MotionEventActions.Cancel;
            if (ending || a == MotionEventActions.Down)
            {
                if (inProgress) { inProgress = false; listener.OnScaleEnd(this); }
                prevSpan = currSpan = 0;
                return true;
            }
            if (e.PointerCount < 2) return true;
            float fx = 0, fy = 0;
            for (int i = 0; i < e.PointerCount; i++) { fx += e.GetX(i); fy += e.GetY(i); }
            FocusX = fx / e.PointerCount;
            FocusY = fy / e.PointerCount;
            float span = 0;
            for (int i = 0; i < e.PointerCount; i++)
                span += (float)Math.Sqrt(Math.Pow(e.GetX(i) - FocusX, 2) + Math.Pow(e.GetY(i) - FocusY, 2));
            span = span / e.PointerCount * 2;
            if (a == MotionEventActions.PointerDown) { prevSpan = currSpan = span; return true; }
            if (a != MotionEventActions.Move) return true;
            if (prevSpan == 0) prevSpan = currSpan = span;
            currSpan = span;
            if (!inProgress && currSpan != prevSpan) inProgress = listener.OnScaleBegin(this);
            if (inProgress && listener.OnScale(this)) prevSpan = currSpan;
            return true;
        }

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) { return false; }
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) { return true; }
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The stand-in device's screen: the metrics of Resources.System.</summary>
    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) { outMetrics.SetTo(Android.Content.Res.Resources.System.DisplayMetrics); }
    }

    /// <summary>
    /// Builds views from the app's layout files (Resources.Directory/layout/NAME.axml). An element
    /// names an Android widget (LinearLayout, EditText, ...) or a view class by its full name; ids
    /// (@+id/name) are mapped by name through the registered designer classes.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // Layouts are read as plain XML files from the resource directory, not as compiled
            // binary resources as on Android.
            var doc = XDocument.Load(context.Resources.FindFile(resource));
            var view = Build(doc.Root, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Build(XElement e, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(e);
            var view = (View)Activator.CreateInstance(FindType(e.Name.LocalName), context, attrs);
            ViewGroup.MarginLayoutParams lp = parent is LinearLayout ? (ViewGroup.MarginLayoutParams)new LinearLayout.LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"))
                : parent is RelativeLayout ? new RelativeLayout.LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"))
                : new FrameLayout.LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));
            // Only layout_margin, layout_marginLeft and layout_marginTop are read, so right and
            // bottom margins come only from layout_margin, unlike Android.
            lp.LeftMargin = lp.TopMargin = lp.RightMargin = lp.BottomMargin = Dimension(attrs.Get("layout_margin")) ?? 0;
            lp.LeftMargin = Dimension(attrs.Get("layout_marginLeft")) ?? lp.LeftMargin;
            lp.TopMargin = Dimension(attrs.Get("layout_marginTop")) ?? lp.TopMargin;
            // Layout params are set even when no root is given, whereas Android leaves the layout_
            // attributes of a view inflated without a root unused.
            view.LayoutParameters = lp;
            var id = attrs.Get("id");
            if (id != null) view.Id = context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);
            var vis = attrs.Get("visibility");
            if (vis != null) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            var tv = view as TextView;
            if (tv != null)
            {
                if (attrs.Get("text") != null) tv.Text = attrs.Get("text");
                if (attrs.Get("hint") != null) tv.Hint = attrs.Get("hint");
            }
            var ll = view as LinearLayout;
            if (ll != null && attrs.Get("orientation") == "vertical") ll.Orientation = Orientation.Vertical;
            var group = view as ViewGroup;
            if (group != null)
                foreach (var child in e.Elements())
                    group.AddView(Build(child, group));
            return view;
        }

        static Type FindType(string name)
        {
            var names = name.Contains(".") ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name };
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var n in names)
                {
                    // The type name is matched ignoring case, unlike Android's class lookup.
                    var t = asm.GetType(n, false, true);
                    if (t != null) return t;
                }
            throw new InflateException("Binary XML file: Error inflating class " + name);
        }

        int Size(XmlAttributeSet attrs, string name)
        {
            var v = attrs.Get(name);
            if (v == "match_parent" || v == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            return Dimension(v) ?? ViewGroup.LayoutParams.WrapContent;
        }

        int? Dimension(string v)
        {
            if (string.IsNullOrEmpty(v)) return null;
            var unit = v.EndsWith("dp") || v.EndsWith("dip") ? ComplexUnitType.Dip : v.EndsWith("sp") ? ComplexUnitType.Sp : ComplexUnitType.Px;
            float f;
            if (!float.TryParse(v.TrimEnd('d', 'i', 'p', 's', 'x'), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return null;
            return (int)Math.Round(TypedValue.ApplyDimension(unit, f, context.Resources.DisplayMetrics));
        }

        class XmlAttributeSet : IAttributeSet
        {
            readonly List<XAttribute> attrs;

            public XmlAttributeSet(XElement e) { attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }

            public int AttributeCount { get { return attrs.Count; } }

            public string GetAttributeName(int index) { return attrs[index].Name.LocalName; }

            public string GetAttributeValue(string namespaceUri, string name)
            {
                var a = attrs.FirstOrDefault(x => x.Name.LocalName == name && (namespaceUri == null || x.Name.NamespaceName == namespaceUri));
                return a == null ? null : a.Value;
            }

            public string Get(string name) { return GetAttributeValue(AndroidNs, name); }
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    /// <summary>Keeps whether the soft keyboard is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputShown { get; private set; }

        /// <summary>
        /// Both flag arguments are ignored and the shown state simply flips, while Android uses the
        /// flags to decide whether to show or hide.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { IsSoftInputShown = !IsSoftInputShown; }

        /// <summary>
        /// Neither the token nor the flags are checked, so the keyboard is always marked hidden,
        /// while Android only hides it when the token belongs to the window being served.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            bool was = IsSoftInputShown;
            IsSoftInputShown = false;
            return was;
        }
    }
}
