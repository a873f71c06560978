/*
 * A toolbar icon tied to DrawingFunctions.Linie, which PaperLayout draws as a DrawLineView between
 * two touched points. FunctionIconView provides the tap and tint handling.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class LineIconView : FunctionIconView
    {
        #region Constructor
        public LineIconView(Context context) : base(context)
        {
            Initialize();
        }

        public LineIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public LineIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // The inherited click handler reads this field, so it must be set before the first
            // tap.
            DrawingFunction = DrawManager.DrawingFunctions.Linie;
            SetImageResource(Resource.Drawable.linie);
        }
        #endregion
    }
}
