/*
 * Draws a rectangle outline from the two corner points in Points and, when Text is not empty,
 * writes the text at its center.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    public class DrawRectangleView : BaseView
    {
        #region Constructor
        public DrawRectangleView(Context context) : base(context)
        {
            Initialize();
        }

        public DrawRectangleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DrawRectangleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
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

            // The four edges are drawn from the two opposite corners, so the result is the same
            // whichever corner was touched first.
            canvas.DrawLine(Points[0].X, Points[0].Y, Points[1].X, Points[0].Y, paint);
            canvas.DrawLine(Points[1].X, Points[0].Y, Points[1].X, Points[1].Y, paint);
            canvas.DrawLine(Points[1].X, Points[1].Y, Points[0].X, Points[1].Y, paint);
            canvas.DrawLine(Points[0].X, Points[1].Y, Points[0].X, Points[0].Y, paint);

            if (Text != string.Empty)
            {
                // Example: corners (100,50) and (20,150) give center X 20 + 40 = 60 and Y 50 + 50
                // = 100. TextSize/3 is then added because DrawText's y is the text baseline, not
                // its middle.
                var textCenterX = (Math.Abs(Points[0].X - Points[1].X) / 2) + Math.Min(Points[0].X, Points[1].X);
                var textCenterY = (Math.Abs(Points[0].Y - Points[1].Y) / 2) + Math.Min(Points[0].Y, Points[1].Y) + TextSize / 3;
                canvas.DrawText(Text, textCenterX, textCenterY, paint);
            }
        }
        #endregion
    }
}
