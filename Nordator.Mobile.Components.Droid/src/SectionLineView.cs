/*
 * Draws one divider line through the middle of the canvas in sectionLineColor with a 3-unit
 * stroke, choosing its direction from the canvas shape. A canvas wider than it is tall gets a
 * horizontal line at half height. Otherwise the line is vertical at half width, and the view's
 * TranslationX is also drawn as text at the origin with the same paint.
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
    public class SectionLineView : View {
        public SectionLineView(Context context) : base (context) {
            Initialize ();
        }
        public SectionLineView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize ();
        }

        public SectionLineView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize ();
        }

        void Initialize () {
            this.sectionLineColor = Color.Black;
        }

        #region -- Public Properties -- 
        public int sectionID { get; set;}
        public Color sectionLineColor { get; set;}
        #endregion

        #region -- Overriden Methods --
        protected override void OnDraw (Canvas canvas) {
            base.OnDraw (canvas);

            //
            // This is a stroke paint
            // 
            Paint strokePaint = new Paint {Color = sectionLineColor, StrokeWidth = 3};

            // Horizontally divided screen
            if (canvas.Width > canvas.Height) {
                canvas.DrawLine (0, canvas.Height / 2, canvas.Width, canvas.Height / 2, strokePaint);
            } else {
                // Rotated Horizontal view
                canvas.DrawLine (canvas.Width / 2, 0, canvas.Width / 2, canvas.Height, strokePaint);
                canvas.DrawText (TranslationX.ToString (), 0, 0, strokePaint);
            }

        }
        #endregion
    }
}
