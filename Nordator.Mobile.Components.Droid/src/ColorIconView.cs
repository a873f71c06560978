/*
 * Draws a rounded swatch whose look depends on isSelected: when selected, a rectangle in
 * borderColor covers the whole canvas and a smaller one in color is drawn over it, inset by
 * borderWidth, leaving a frame. Otherwise only color is drawn edge to edge. Every constructor runs
 * Initialize, so the properties start at fixed defaults.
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
    public class ColorIconView : View {
        public ColorIconView(Context context) : base (context) {
            Initialize ();
        }
        public ColorIconView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize ();
        }

        public ColorIconView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize ();
        }

        /// <summary>
        /// Defaults are a white fill, an orange frame 2 units wide and corner radius 7.5.
        /// </summary>
        void Initialize () {
            this.color = Color.White;
            this.borderColor = Color.Orange;
            this.borderWidth = 2;
            this.corner = 7.5f;
            this.isSelected = false;
        }

        #region -- Public Properties -- 
        public Color color { get; set;}
        public Color borderColor { get; set;}
        public float borderWidth { get; set;}
        public float corner { get; set;}
        public bool isSelected { get; set;}
        #endregion

        #region -- Overriden Methods --
        protected override void OnDraw (Canvas canvas) {
            //
            // Here we will use the current canvas width and height
            //
            RectF canvasRect = new RectF (0, 0, canvas.Width, canvas.Height);
            // On a 100x60 canvas with borderWidth 2 this is (2,2)-(98,58), leaving a 2-unit rim of
            // borderColor visible.
            RectF iconRect = new RectF (borderWidth, borderWidth, canvas.Width - borderWidth, canvas.Height - borderWidth);

            //
            // This is a stroke paint
            // 
            Paint outerPaint = new Paint {Color = borderColor};
            
            Paint innerPaint = new Paint {Color = color};

            if (isSelected) {
                canvas.DrawRoundRect (canvasRect, corner, corner, outerPaint);
                canvas.DrawRoundRect (iconRect, corner, corner, innerPaint);
            } else {
                // Unselected corners use borderWidth * 5 rather than corner, so the defaults give
                // radius 10.
                canvas.DrawRoundRect (canvasRect, borderWidth * 5, borderWidth * 5, innerPaint);
            }

            base.OnDraw (canvas);
        }
        #endregion
    }
}
