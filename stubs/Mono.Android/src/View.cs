// Stand-in for Android (Mono.Android): Android.Views.View and ViewGroup. Views keep their state; a
// host drives them with Layout, DispatchTouchEvent, Draw and the Perform... calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Views keep layout, focus, touch and drawing state in plain fields and properties. Layout
    /// places a view, and ViewGroup.OnLayout sizes and positions its children from their
    /// LayoutParams. DispatchTouchEvent sends a gesture to the child that its Down hits.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80, Center = 17,
        FillHorizontal = 7, FillVertical = 112, Fill = 119
    }

    public interface IViewParent { }

    public partial class View : Java.Lang.Object
    {
        /// <summary>
        /// Focus is one static field shared by every view, while Android keeps focus per window.
        /// </summary>
        static View focused;
        static readonly IBinder windowToken = new Binder();

        float alpha = 1f;
        ViewGroup.LayoutParams layoutParams;
        ViewPropertyAnimator animator;
        EventHandler click;

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyle) : this(context) { }

        public Context Context { get; private set; }
        public Android.Content.Res.Resources Resources { get { return Context.Resources; } }
        public IViewParent Parent { get; internal set; }
        public virtual int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool IsFocused { get { return focused == this; } }
        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParams; }
            set { layoutParams = value; RequestLayout(); }
        }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
        public float X { get { return Left + TranslationX; } set { TranslationX = value - Left; } }
        public float Y { get { return Top + TranslationY; } set { TranslationY = value - Top; } }
        public float GetX() { return X; }
        public float GetY() { return Y; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Rotation { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Alpha { get { return alpha; } set { alpha = value; } }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>Set when the view asked to be drawn again; Draw clears it.</summary>
        public bool IsDirty { get; private set; }

        /// <summary>The window token while the view is in a tree (the stand-in has one window).</summary>
        public IBinder WindowToken { get { return windowToken; } }

        public event EventHandler Click
        {
            add { Clickable = true; click += value; }
            remove { click -= value; }
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>
        /// Only stores the four values; Android's SetPadding also requests a new layout and a
        /// redraw.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }

        /// <summary>
        /// Only raises IsDirty, and nothing schedules a redraw as on Android, so the host has to
        /// call Draw itself.
        /// </summary>
        public void Invalidate() { IsDirty = true; }

        public virtual void RequestLayout()
        {
            var p = Parent as View;
            if (p != null) p.RequestLayout();
        }

        /// <summary>
        /// Runs the action on the host's main loop once the screen's views are laid out (at once
        /// when no host is started).
        /// </summary>
        public bool Post(Action action)
        {
            // Runs the action synchronously when no host is started, unlike Android, where Post
            // always queues it.
            if (!Android.App.Host.IsStarted) { action(); return true; }
            Android.App.Host.Post(() => { Android.App.Host.LayOut(); action(); });
            return true;
        }

        public ViewPropertyAnimator Animate() { return animator ?? (animator = new ViewPropertyAnimator(this)); }

        public bool PerformClick()
        {
            if (click == null) return false;
            click(this, EventArgs.Empty);
            return true;
        }

        public bool RequestFocus()
        {
            if (!Focusable && !FocusableInTouchMode || Visibility != ViewStates.Visible) return false;
            if (focused == this) return true;
            var old = focused;
            focused = this;
            if (old != null) old.OnFocusChanged(false);
            OnFocusChanged(true);
            return true;
        }

        public void ClearFocus()
        {
            if (focused != this) return;
            focused = null;
            OnFocusChanged(false);
        }

        void OnFocusChanged(bool hasFocus)
        {
            var h = FocusChange;
            if (h != null) h(this, new FocusChangeEventArgs(hasFocus));
        }

        public void GetLocationOnScreen(int[] location)
        {
            // Sums only the positions and translations of the view and its ancestors; Android also
            // applies scale and rotation and adds the window's place on the screen.
            float x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.Left + v.TranslationX;
                y += v.Top + v.TranslationY;
            }
            location[0] = (int)x;
            location[1] = (int)y;
        }

        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public View FindViewById(int id) { return FindViewTraversal(id); }

        internal virtual View FindViewTraversal(int id) { return id == Id ? this : null; }

        /// <summary>Places the view in its parent and lays out its children.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>The size the view takes for WrapContent (its content's size).</summary>
        internal virtual int WrapWidth() { return Width; }
        internal virtual int WrapHeight() { return Height; }

        /// <summary>Draws the view (and its children) on the canvas.</summary>
        public virtual void Draw(Canvas canvas)
        {
            IsDirty = false;
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas) { }

        /// <summary>Touch handlers first, then OnTouchEvent; true when the event was consumed.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var h = Touch;
            if (h != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                h(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view consumes touches and is clicked when the finger lifts on it.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Enabled is not checked, so a disabled clickable view is still clicked; Android
            // consumes the touch but performs no click.
            if (!Clickable) return false;
            if (e.Action == MotionEventActions.Up && e.GetX() >= 0 && e.GetY() >= 0 && e.GetX() <= Width && e.GetY() <= Height)
                PerformClick();
            return true;
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; private set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();
        View touchTarget;
        bool layoutRequested;

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ChildCount { get { return children.Count; } }

        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        public int IndexOfChild(View child) { return children.IndexOf(child); }

        public void AddView(View child) { AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }

        public void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }

        public void AddView(View child, LayoutParams lp) { AddView(child, -1, lp); }

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.Parent = this;
            if (index < 0) children.Add(child); else children.Insert(index, child);
            child.LayoutParameters = lp;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view)) Detach(view);
        }

        public void RemoveViewAt(int index)
        {
            var v = children[index];
            children.RemoveAt(index);
            Detach(v);
        }

        public void RemoveAllViews()
        {
            foreach (var v in children.ToArray()) RemoveView(v);
        }

        void Detach(View v)
        {
            ClearFocusWithin(v);
            v.Parent = null;
            if (touchTarget == v) touchTarget = null;
            RequestLayout();
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }

        public override void RequestLayout()
        {
            layoutRequested = true;
            base.RequestLayout();
        }

        internal void EnsureLayout()
        {
            if (layoutRequested) Layout(Left, Top, Right, Bottom);
        }

        /// <summary>
        /// Children take their LayoutParams size (MatchParent: the parent's size, WrapContent: the
        /// size they have) at their margins; ChildOrigin lets a layout stack them.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            layoutRequested = false;
            int w = right - left, h = bottom - top, offset = 0;
            foreach (var c in children)
            {
                if (c.Visibility == ViewStates.Gone) continue;
                var lp = c.LayoutParameters;
                var m = lp as MarginLayoutParams;
                int ml = m == null ? 0 : m.LeftMargin, mt = m == null ? 0 : m.TopMargin;
                int mr = m == null ? 0 : m.RightMargin, mb = m == null ? 0 : m.BottomMargin;
                // There is no measure pass, so WrapContent takes the child's current size, which
                // is zero for a view never laid out; Android measures the content instead.
                int cw = lp.Width == LayoutParams.MatchParent ? w - ml - mr : lp.Width == LayoutParams.WrapContent ? c.WrapWidth() : lp.Width;
                int ch = lp.Height == LayoutParams.MatchParent ? h - mt - mb : lp.Height == LayoutParams.WrapContent ? c.WrapHeight() : lp.Height;
                int x = ml, y = mt;
                offset = ChildOrigin(c, offset, cw, ch, w, h, ref x, ref y);
                c.Layout(x, y, x + cw, y + ch);
            }
        }

        /// <summary>Lets a layout move a child; returns the running offset for the next child.</summary>
        internal virtual int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y) { return offset; }

        public override void Draw(Canvas canvas)
        {
            EnsureLayout();
            base.Draw(canvas);
            // Each child draws on a new canvas of its own size, not on the parent's canvas
            // translated and clipped as on Android.
            foreach (var c in children.ToArray())
                if (c.Visibility == ViewStates.Visible)
                    c.Draw(new Canvas(c.Width, c.Height));
        }

        /// <summary>
        /// A Down goes to the topmost child under the finger that consumes it, which then gets the
        /// rest of the gesture; otherwise the group's own OnTouchEvent handles it.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            EnsureLayout();
            if (e.ActionMasked == MotionEventActions.Down)
            {
                touchTarget = null;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var c = children[i];
                    if (c.Visibility != ViewStates.Visible) continue;
                    // The hit test uses only position and translation and ignores scale and
                    // rotation, which Android takes into account.
                    float x = e.GetX() - c.Left - c.TranslationX, y = e.GetY() - c.Top - c.TranslationY;
                    if (x < 0 || y < 0 || x > c.Width || y > c.Height) continue;
                    if (DispatchToChild(c, e)) { touchTarget = c; return true; }
                }
                return base.DispatchTouchEvent(e);
            }
            if (touchTarget != null)
            {
                var t = touchTarget;
                if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel) touchTarget = null;
                return DispatchToChild(t, e);
            }
            return base.DispatchTouchEvent(e);
        }

        static bool DispatchToChild(View c, MotionEvent e)
        {
            var local = MotionEvent.Obtain(e);
            local.OffsetLocation(-c.Left - c.TranslationX, -c.Top - c.TranslationY);
            return c.DispatchTouchEvent(local);
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) return this;
            foreach (var c in children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }
}
