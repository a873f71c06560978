/*
 * Draws a translucent selection rectangle with a yellow outline and a text label, in one of two
 * modes chosen by EditMode. Out of edit mode the rectangle fills the whole canvas. In edit mode it
 * is inset by border on every side, and circles of radius border centered on its corners, plus
 * half-transparent cross lines at its center, are drawn on top. The inset leaves room for those
 * corner circles. All settings are public properties that are read on each draw.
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
    public class RectangleSelectionView : View {
        public RectangleSelectionView(Context context) : base (context) {
            Initialize ();
        }
        public RectangleSelectionView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Initialize ();
        }

        public RectangleSelectionView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize ();
        }

        void Initialize () {
            // The default fill is red at alpha 128, so whatever lies under the view shows through.
            this.fillColor = Color.Argb (128, 255, 0, 0);
            this.Text = string.Empty;
            this.TextSize = 8;
            this.EditMode = false;
            this.border = 5;
        }

        #region -- Public Properties -- 
        public bool EditMode {get;set;}
        public int border {get; set;}
        public Color fillColor { get;set;}
        public string Text {get;set;}
        public int TextSize {get;set;}
        #endregion

        #region -- Overriden Methods --
        protected override void OnDraw (Canvas canvas) {
            base.OnDraw (canvas);
            // 
            // These are a stroke paints
            // 
            Paint strokePaintFill = new Paint {StrokeWidth = 3, Color = fillColor};
            Paint strokePaintText = new Paint {TextSize = TextSize, Color = Color.Yellow};
            Paint strokePaintLine = new Paint {StrokeWidth = 2, Color = Color.Yellow};

            // In edit mode with border 5 on a 200x100 canvas this is (5,5)-(195,95); otherwise it
            // is (0,0)-(200,100).
            Rect rect = null;

            if (EditMode) {
                //
                // Create an internal rectangle
                //
                rect = new Rect (border, border, canvas.Width - border, canvas.Height - border);
            } else {
                //
                // Create an external rectangle
                //
                rect = new Rect (0, 0, canvas.Width, canvas.Height);
            }

            canvas.DrawRect (rect.Left, rect.Top, rect.Right, rect.Bottom, strokePaintFill);

            // Outer border
            canvas.DrawLine (rect.Left, rect.Top, rect.Right, rect.Top, strokePaintLine);
            canvas.DrawLine (rect.Right, rect.Top, rect.Right, rect.Bottom, strokePaintLine);
            canvas.DrawLine (rect.Right, rect.Bottom, rect.Left, rect.Bottom, strokePaintLine);
            canvas.DrawLine (rect.Left, rect.Bottom, rect.Left, rect.Top, strokePaintLine);

            // The Text
            if (EditMode) {
                // DrawText takes y as the baseline, so TextSize + 2 puts the label just below the
                // top edge. In edit mode both offsets also shift by border, so the label stays
                // inside the inset rectangle.
                canvas.DrawText (this.Text, border + 5, border + TextSize + 2, strokePaintText);
            } else {
                canvas.DrawText (this.Text, 5, TextSize + 2, strokePaintText);
            }

            if (EditMode) {
                // Draw the 4 angles
                canvas.DrawCircle (rect.Left, rect.Top, border, strokePaintLine);
                canvas.DrawCircle (rect.Right, rect.Bottom, border, strokePaintLine);
                canvas.DrawCircle (rect.Right, rect.Top, border, strokePaintLine);
                canvas.DrawCircle (rect.Left, rect.Bottom, border, strokePaintLine);

                // This should be the crossing lines
                strokePaintLine.Alpha = 128;
                canvas.DrawLine (rect.CenterX () - border * 10, rect.CenterY (), rect.CenterX () + border * 10, rect.CenterY (), strokePaintLine);
                canvas.DrawLine (rect.CenterX (), rect.CenterY () - border * 10, rect.CenterX (), rect.CenterY () + border * 10, strokePaintLine);
                strokePaintLine.Alpha = 255;
            }

            if (EditMode) {
                // The Text
                canvas.DrawText (this.Text, border + 5, border + TextSize + 2, strokePaintText);
            } else {
                // The Text
                canvas.DrawText (this.Text, 5, TextSize + 2, strokePaintText);
            }
                
        }
        #endregion
    }
}
