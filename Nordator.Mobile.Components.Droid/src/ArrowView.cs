/*
 * Draws a double-headed arrow. OnDraw paints two short strokes at each end of the view, then calls
 * LineView's OnDraw, which draws the shaft, text and handles over them. The heads use the same
 * color, strokeWidth and deduction inset as the shaft.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Util;

namespace Nordator.Mobile.Components.Droid
{
    public class ArrowView : LineView
    {
        public ArrowView(Context context) : base(context)
        {
            Initialize();
        }

        public ArrowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ArrowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            Paint mPaint = new Paint
                {
                    Color = color,
                    StrokeWidth = strokeWidth
                };

            var temp = deduction;

            // A wide view gets heads at its left and right ends; otherwise they go at the top and
            // bottom, matching LineView's vertical branch.
            if (canvas.Width > canvas.Height)
            {
                var middle = canvas.Height/2;
                // Each stroke runs from the tip, inset by deduction, back by middle on both axes,
                // so the strokes meet at 45 degrees. With Height 20 and deduction 0, the left head
                // goes from (0,10) to (10,0) and to (10,20).
                canvas.DrawLine(temp, middle, middle + temp, 0, mPaint);
                canvas.DrawLine(temp, middle, middle + temp, canvas.Height, mPaint);
                canvas.DrawLine(canvas.Width - temp, middle, canvas.Width - middle - temp, 0, mPaint);
                canvas.DrawLine(canvas.Width - temp, middle, canvas.Width - middle - temp, canvas.Height, mPaint);
            }
            else
            {
                var middle = canvas.Width/2;
                canvas.DrawLine(middle, temp, 0, middle + temp, mPaint);
                canvas.DrawLine(middle, temp, canvas.Width, middle + temp, mPaint);
                canvas.DrawLine(middle, canvas.Height - temp, 0, canvas.Height - middle - temp, mPaint);
                canvas.DrawLine(middle, canvas.Height - temp, canvas.Width, canvas.Height - middle - temp, mPaint);
            }

            base.OnDraw(canvas);
        }
    }
}
