/*
 * Adds nothing to TextFieldView. Each of the three constructors passes its arguments to the
 * matching base constructor and then calls the empty Initialize, so all drawing and touch handling
 * come from the base class.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class RectangleView : TextFieldView
    {
        public RectangleView(Context context)
            : base(context)
        {
            Initialize();
        }

        public RectangleView(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            Initialize();
        }

        public RectangleView(Context context, IAttributeSet attrs, int defStyle) 
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {

        }
    }
}
