/*
 * Fills the color toolbar with five swatches in the order black, red, green, yellow and blue.
 * Because DrawManager starts with red, the second swatch is highlighted until another one is
 * tapped.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class ColorsToolBarLayout : ToolBarLayout
    {
        #region Constructor
        public ColorsToolBarLayout(Context context) : base(context)
        {
            Initialize();
        }

        public ColorsToolBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ColorsToolBarLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        private void Initialize()
        {
            // Each initializer runs after the swatch's constructor, so it replaces the white color
            // that ColorsIconView sets there.
            AddView(new ColorsIconView(Context){ IconColor = Color.Black });
            AddView(new ColorsIconView(Context){ IconColor = Color.Red });
            AddView(new ColorsIconView(Context){ IconColor = Color.Green });
            AddView(new ColorsIconView(Context){ IconColor = Color.Yellow });
            AddView(new ColorsIconView(Context){ IconColor = Color.Blue });
        }
        #endregion
    }
}
