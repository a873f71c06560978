/*
 * Fills the function toolbar with five icons, one for each DrawingFunctions value except None, in
 * the order Pfeil, TextFeld, Kasten, Linie, LinieFrei. Pfeil is DrawManager's starting function,
 * so the first icon starts out selected.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Nordator.Mobile.Components.Droid
{
    public class FunctionsToolBarLayout : ToolBarLayout
    {
        #region Constructor
        public FunctionsToolBarLayout(Context context) : base(context)
        {
            Initialize();
        }

        public FunctionsToolBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FunctionsToolBarLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // Each icon sets its own function and image in its constructor.
            this.AddView(new ArrowIconView(Context));
            this.AddView(new TextFieldIconView(Context));
            this.AddView(new RectangleIconView(Context));
            this.AddView(new LineIconView(Context));
            this.AddView(new FreeLineIconView(Context));
        }
        #endregion
    }
}
