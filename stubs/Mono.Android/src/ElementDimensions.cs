// Stand-in for Android (Mono.Android): what the element-dimension screens use besides the basics:
// a view's touch listener (View.IOnTouchListener, SetOnTouchListener); a focused view taken out of
// the screen loses its focus.
using System;

namespace Android.Views
{
    public partial class View
    {
        IOnTouchListener touchListener;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        /// <summary>The listener sees each touch before the view; true consumes it (null removes it).</summary>
        public void SetOnTouchListener(IOnTouchListener listener)
        {
            if (touchListener == null && listener != null) Touch += OnTouchListener;
            if (listener == null) Touch -= OnTouchListener;
            touchListener = listener;
        }

        /// <summary>Clears the focus when the focused view is v or inside it (v leaves the screen).</summary>
        internal static void ClearFocusWithin(View v)
        {
            for (var f = focused; f != null; f = f.Parent as View)
                if (f == v) { focused.ClearFocus(); return; }
        }

        void OnTouchListener(object sender, TouchEventArgs e)
        {
            e.Handled = touchListener.OnTouch(this, e.Event);
        }
    }
}
