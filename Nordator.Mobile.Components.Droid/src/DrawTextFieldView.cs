/*
 * Draws a text box: a half-transparent fill in LineColor, a black outline over it, and the Text
 * centered inside. The fill and outline both come from the two corners in Points, and the shared
 * paint is recolored between these steps.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class DrawTextFieldView : BaseView
    {
          #region Constructor
        public DrawTextFieldView(Context context) : base(context)
        {
            Initialize();
        }

        public DrawTextFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DrawTextFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private
        void Initialize()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // An alpha of 128 out of 255 lets the paper show through the fill; the outline and
            // text color is set afterwards, so those are drawn opaque.
            paint.Color = Color.Argb(128, LineColor.R, LineColor.G, LineColor.B);
            // Min and max put the corners in order, so a drag in any direction gives a valid
            // rectangle.
            canvas.DrawRect(Math.Min(Points[0].X, Points[1].X), 
                Math.Min(Points[0].Y, Points[1].Y), 
                Math.Max(Points[0].X, Points[1].X), 
                Math.Max(Points[0].Y, Points[1].Y), 
                paint);

            // The paint stays black after this method returns, and the fill color is set again at
            // the start of each draw.
            paint.Color = Color.Black;
            canvas.DrawLine(Points[0].X, Points[0].Y, Points[1].X, Points[0].Y, paint);
            canvas.DrawLine(Points[1].X, Points[0].Y, Points[1].X, Points[1].Y, paint);
            canvas.DrawLine(Points[1].X, Points[1].Y, Points[0].X, Points[1].Y, paint);
            canvas.DrawLine(Points[0].X, Points[1].Y, Points[0].X, Points[0].Y, paint);

            if (Text != string.Empty)
            {
                // This uses the same center rule as DrawRectangleView, with TextSize/3 moving the
                // baseline down so the text sits near the middle.
                var textCenterX = (Math.Abs(Points[0].X - Points[1].X) / 2) + Math.Min(Points[0].X, Points[1].X);
                var textCenterY = (Math.Abs(Points[0].Y - Points[1].Y) / 2) + Math.Min(Points[0].Y, Points[1].Y) + TextSize / 3;
                canvas.DrawText(Text, textCenterX, textCenterY, paint);
            }
        }	
        #endregion
    }
}
