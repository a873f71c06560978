/*
 * A toolbar icon tied to DrawingFunctions.Kasten, which PaperLayout turns into a
 * DrawRectangleView. Selection on tap and the orange or black tint come from FunctionIconView.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class RectangleIconView : FunctionIconView
    {
        #region Constructor
        public RectangleIconView(Context context) : base(context)
        {
            Initialize();
        }

        public RectangleIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public RectangleIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // This is set after the inherited constructor has hooked up the click event; the
            // handler compares this value with DrawManager.CurrentFunction.
            DrawingFunction = DrawManager.DrawingFunctions.Kasten;
            SetImageResource(Resource.Drawable.kasten);
        }
        #endregion
    }
}
