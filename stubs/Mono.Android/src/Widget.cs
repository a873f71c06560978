// Stand-in for Android (Mono.Android): Android.Widget.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignTop = 6, AlignRight = 7, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15 }

    public enum ToastLength { Short = 0, Long = 1 }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent); }

        /// <summary>Gravity Center centres the child in the frame.</summary>
        internal override int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y)
        {
            var lp = child.LayoutParameters as LayoutParams;
            if (lp == null || lp.Gravity == (GravityFlags)(-1)) return offset;
            // Only centre gravity moves the child here; right, bottom and other gravities leave it
            // at the offset, whereas Android's FrameLayout also places children against the right
            // or bottom edge.
            if (((int)lp.Gravity & 7) == 1) x += (w - cw) / 2;
            if (((int)lp.Gravity & 112) == 16) y += (h - ch) / 2;
            return offset;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Orientation Orientation { get; set; }

        public float WeightSum { get; set; }

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

        /// <summary>Children follow one another along the orientation.</summary>
        internal override int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y)
        {
            // Weight, WeightSum and the layout's Gravity play no part in placing children in this
            // stub, whereas Android's LinearLayout shares spare space by weight and aligns
            // children by gravity.
            if (Orientation == Orientation.Horizontal) { x += offset; return x + cw; }
            y += offset;
            return y + ch;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>CenterInParent centres the child; the other rules keep the margins.</summary>
        internal override int ChildOrigin(View child, int offset, int cw, int ch, int w, int h, ref int x, ref int y)
        {
            var lp = child.LayoutParameters as LayoutParams;
            // Rules with an anchor, such as Below or AlignParentBottom, are stored but never
            // applied here, unlike Android's RelativeLayout, which positions the child against
            // that sibling or parent edge.
            if (lp != null && lp.Rules.ContainsKey(LayoutRules.CenterInParent)) { x = (w - cw) / 2; y = (h - ch) / 2; }
            return offset;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            internal readonly Dictionary<LayoutRules, int> Rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height) { }

            public void AddRule(LayoutRules verb) { Rules[verb] = -1; }

            public void AddRule(LayoutRules verb, int anchor) { Rules[verb] = anchor; }
        }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) { Drawable = Resources.GetDrawable(resId); Invalidate(); }

        public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); Invalidate(); }

        public void SetImageDrawable(Drawable drawable) { Drawable = drawable; Invalidate(); }

        internal override int WrapWidth() { return Drawable == null ? 0 : Math.Max(0, Drawable.IntrinsicWidth) + PaddingLeft + PaddingRight; }
        internal override int WrapHeight() { return Drawable == null ? 0 : Math.Max(0, Drawable.IntrinsicHeight) + PaddingTop + PaddingBottom; }
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /// <summary>Setting the text reports it as replaced whole (TextChanged start 0).</summary>
        public string Text
        {
            get { return text; }
            set { Replace(0, text.Length, value ?? ""); }
        }

        /// <summary>
        /// This stub keeps TextSize in scaled pixels on both get and set, whereas Android's getter
        /// returns the size in pixels and only its setter takes scaled pixels.
        /// </summary>
        public float TextSize { get; set; } = 14;
        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public Color CurrentHintTextColor { get; private set; } = Color.Gray;

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTextSize(ComplexUnitType unit, float size) { TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics) / Resources.DisplayMetrics.ScaledDensity; }

        public void SetTextColor(Color color) { CurrentTextColor = color; }

        public void SetHintTextColor(Color color) { CurrentHintTextColor = color; }

        /// <summary>Whether focusing the field selects its whole text.</summary>
        public bool SelectAllOnFocus { get; private set; }

        /// <summary>
        /// Only the flag is kept; gaining focus does not select the text in this stub, unlike
        /// Android, which selects all of it when the field takes focus.
        /// </summary>
        public void SetSelectAllOnFocus(bool selectAllOnFocus) { SelectAllOnFocus = selectAllOnFocus; }

        internal override int WrapWidth() { return (int)new Paint { TextSize = TextSize * Resources.DisplayMetrics.ScaledDensity }.MeasureText(text.Length > 0 ? text : Hint) + PaddingLeft + PaddingRight; }
        internal override int WrapHeight() { return (int)(TextSize * Resources.DisplayMetrics.ScaledDensity * 1.2f) + PaddingTop + PaddingBottom; }

        public int Length() { return text.Length; }

        /// <summary>Adds text at the end, as typing does.</summary>
        public void Append(string more) { Replace(text.Length, 0, more); }

        void Replace(int start, int before, string inserted)
        {
            text = text.Substring(0, start) + inserted + text.Substring(start + before);
            var h = TextChanged;
            if (h != null) h(this, new TextChangedEventArgs(text, start, before, inserted.Length));
            Invalidate();
        }

        /// <summary>The keyboard's action key (e.g. Done) pressed while this view has focus.</summary>
        public void OnEditorAction(ImeAction actionCode)
        {
            var h = EditorAction;
            // The Handled flag is never read and no default action follows, whereas Android, when
            // the listener does not handle the action, moves focus for Next or Previous and hides
            // the keyboard for Done.
            if (h != null) h(this, new EditorActionEventArgs(false, actionCode, null));
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; private set; }
            public KeyEvent Event { get; private set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = Clickable = true; }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = Clickable = true; }

        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Focusable = FocusableInTouchMode = Clickable = true; }

        public int SelectionStart { get; private set; }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length) throw new IndexOutOfRangeException("setSelection " + index + " out of bounds");
            SelectionStart = index;
        }

        /// <summary>A tap focuses the field.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up) RequestFocus();
            return base.OnTouchEvent(e);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    /// <summary>A click toggles the button (Toggle) before the click handlers run.</summary>
    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { Click += (s, e) => Toggle(); }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { Click += (s, e) => Toggle(); }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                var h = CheckedChange;
                if (h != null) h(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() { Checked = !Checked; }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; private set; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A click checks the button; it never unchecks it.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public bool Indeterminate { get; set; }
    }

    /// <summary>Popups shown are listed in Showing until dismissed.</summary>
    public partial class PopupWindow : Java.Lang.Object
    {
        public static readonly List<PopupWindow> Showing = new List<PopupWindow>();

        public PopupWindow(View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView; Width = width; Height = height; Focusable = focusable;
        }

        public View ContentView { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public bool OutsideTouchable { get; set; }
        public int AnimationStyle { get; set; }
        public Drawable Background { get; private set; }
        public bool IsShowing { get; private set; }
        public int ShownX { get; private set; }
        public int ShownY { get; private set; }

        public void SetBackgroundDrawable(Drawable background) { Background = background; }

        /// <summary>
        /// Parent and gravity are ignored and x, y are taken as absolute coordinates, whereas
        /// Android treats them as offsets from the edge of the parent's window that the gravity
        /// names.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            ShownX = x; ShownY = y;
            ContentView.Layout(x, y, x + Width, y + Height);
            IsShowing = true;
            Showing.Add(this);
        }

        public void Dismiss()
        {
            bool was = IsShowing;
            IsShowing = false;
            Showing.Remove(this);
            var h = DismissEvent;
            if (was && h != null) h(this, EventArgs.Empty);
        }
    }

    /// <summary>Toasts shown are recorded in Shown, newest last.</summary>
    public class Toast : Java.Lang.Object
    {
        public static readonly List<Toast> Shown = new List<Toast>();

        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }

        public string Text { get; private set; }
        public ToastLength Duration { get; private set; }

        /// <summary>
        /// The context is ignored in this stub, whereas Android uses it to build the toast's view.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(text, duration); }

        public void Show() { Shown.Add(this); }
    }
}

namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object { }
}
