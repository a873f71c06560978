/*
 * A toolbar icon tied to DrawingFunctions.Pfeil. FunctionIconView supplies the tap toggle and the
 * selected or unselected tint, so this subclass only sets its function and its image.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class ArrowIconView : FunctionIconView
    {
        #region Constructor
        public ArrowIconView(Context context) : base(context)
        {
            Initialize();
        }

        public ArrowIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ArrowIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // This is set after the base constructor has attached the click handler, and that
            // handler reads this field only when the icon is tapped.
            DrawingFunction = DrawManager.DrawingFunctions.Pfeil;
            SetImageResource(Resource.Drawable.pfeil);
        }
        #endregion
    }
}
