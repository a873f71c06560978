/*
 * A toolbar icon tied to DrawingFunctions.TextFeld, which PaperLayout turns into a
 * DrawTextFieldView. The tap toggle and tint are inherited from FunctionIconView.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class TextFieldIconView : FunctionIconView
    {
        #region Constructor
        public TextFieldIconView(Context context) : base(context)
        {
            Initialize();
        }

        public TextFieldIconView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TextFieldIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // OnDraw in the base class compares this value with the current function to decide
            // whether to apply the orange tint.
            DrawingFunction = DrawManager.DrawingFunctions.TextFeld;
            SetImageResource(Resource.Drawable.textfeld);
        }
        #endregion
    }
}
