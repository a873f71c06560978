/*
 * Draws a black plus sign centered in the canvas inside a rectangular outline, all with a 2-unit
 * stroke. It has no settable state, so each draw differs only by canvas size.
 */
using Android.App;
using Android.Content;
using Android.Graphics;

using Android.Runtime;
using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Provider;
using Android.Media;

using Java.Lang;
using Java.IO;


namespace Nordator.Mobile.Components.Droid
{
    public class CrossView : View {
        public CrossView(Context context) : base (context) {
            Initialize ();
        }
        public CrossView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize ();
        }

        public CrossView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize ();
        }

        void Initialize () {
        }

        protected override void OnDraw (Canvas canvas) {
            Paint paint = new Paint {StrokeWidth = 2, Color = Color.Black};

            // Integer division is used, and each arm reaches half the center offset. On a 200x100
            // canvas the horizontal arm runs from 50 to 150 at y 50, and the vertical arm from 25
            // to 75 at x 100.
            int cenX = canvas.Width / 2;
            int cenY = canvas.Height / 2;

            // horizontal line
            canvas.DrawLine (cenX - cenX / 2, cenY, cenX + cenX / 2, cenY, paint);
            // vertical line
            canvas.DrawLine (cenX, cenY - cenY / 2, cenX, cenY + cenY / 2, paint);

            // outline
            canvas.DrawLine (0, 0, canvas.Width, 0, paint);
            canvas.DrawLine (canvas.Width, 0, canvas.Width, canvas.Height, paint);
            canvas.DrawLine (canvas.Width, canvas.Height, 0, canvas.Height, paint);
            canvas.DrawLine (0, canvas.Height, 0, 0, paint);
            base.OnDraw (canvas);
        }
    }
}
