/*
 * A toolbar icon tied to DrawingFunctions.LinieFrei, which PaperLayout draws as a DrawFreeLineView
 * by adding a point on every move. The tap handling and tinting come from FunctionIconView.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class FreeLineIconView : FunctionIconView
    {
        #region Constructor
        public FreeLineIconView(Context context) : base(context)
        {
            Initialize();
        }

        public FreeLineIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FreeLineIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // This is assigned after the base constructor hooks up the click handler; the handler
            // reads it only when the icon is tapped.
            DrawingFunction = DrawManager.DrawingFunctions.LinieFrei;
            SetImageResource(Resource.Drawable.liniefrei);
        }
        #endregion
    }
}
