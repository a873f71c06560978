using System;
using Android.Content;
using Android.Util;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    /// <summary>
    /// Draws a straight line between Points[0] and Points[1], with an optional label along it.
    /// </summary>
    public class DrawLineView : BaseView
    {
        #region Constructor
        public DrawLineView(Context context) : base(context)
        {
            Initialize();
        }

        public DrawLineView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DrawLineView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Check if we need to draw text
            if (Text == string.Empty)
            {
                // Draw the line only
                canvas.DrawLine(Points[0].X, Points[0].Y, Points[1].X, Points[1].Y, paint);
            }
            else
            {
                // Calculate the length and the text width
                var length = (float)Math.Sqrt(((Points[1].X - Points[0].X) * (Points[1].X - Points[0].X)) + ((Points[1].Y - Points[0].Y) * (Points[1].Y - Points[0].Y)));
                var textLength = paint.MeasureText(Text);

                var linePath = new Path();
                linePath.MoveTo(Points[0].X, Points[0].Y);
                linePath.LineTo(Points[1].X, Points[1].Y);

                // If the text is langer than the line, we need to draw it outside
                if (textLength > length - (TextSize * 2))
                {
                    canvas.DrawLine(Points[0].X, Points[0].Y, Points[1].X, Points[1].Y, paint);
                    canvas.DrawTextOnPath(Text, linePath, 0, -TextSize / 2, paint);
                }
                else
                {
                    // Splits the line around a centred gap the width of the text. Example: length
                    // 200 and text 80 give deltaX 60, so the gap runs from 30% to 70% of the line.
                    var deltaX = (length / 2) - (textLength / 2);
                    var deltaPercent = deltaX / length;
                    var point1X = (Points[0].X * (1 - deltaPercent)) + deltaPercent * Points[1].X;
                    var point1Y = (Points[0].Y * (1 - deltaPercent)) + deltaPercent * Points[1].Y;

                    // Draw the first part of the line (to the text)
                    canvas.DrawLine(Points[0].X, Points[0].Y, point1X, point1Y, paint);

                    // Draw the second part of the line (from the text)
                    deltaX += textLength;
                    deltaPercent = deltaX / length;

                    var point2X = (Points[0].X * (1 - deltaPercent)) + deltaPercent * Points[1].X;
                    var point2Y = (Points[0].Y * (1 - deltaPercent)) + deltaPercent * Points[1].Y;

                    canvas.DrawLine(point2X, point2Y, Points[1].X, Points[1].Y, paint);

                    // Finally, draw the text
                    canvas.DrawTextOnPath(Text, linePath, 0, TextSize / 3, paint);
                }
            }
        }
    }
}
