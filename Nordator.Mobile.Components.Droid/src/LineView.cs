/*
 * Draws a straight segment as a thin rotated view. Refresh sizes the view to the segment's length
 * and a 20dp height, places its left end on the leftmost point and rotates it about that end.
 * OnDraw then draws a horizontal line across the view's middle, with a gap for centred text or a
 * dimension placeholder, and end circles while drawHandles is set. OnTouchEvent switches Move mode
 * to MovePoint when a touch lands on either end.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using Android.Graphics;
using Android.Content.Res;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    public class LineView : SketchView
    {
        /// <summary>
        /// Inset in pixels at both ends of the drawn line; ArrowView uses it for its heads as well.
        /// </summary>
        public int deduction { get; set; }

        public float strokeWidth { get; set; }

        public bool IsDimArrow { get; set; }

        public float StringWidth { get; set; }

        public event Action<PointF> StartPointChanged;
        public event Action<PointF> EndPointChanged;
        public event Action<PointF> PositionChanged;

        public LineView(Context context)
            : base(context)
        {
            Initialize();
        }

        public LineView(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            Initialize();
        }

        public LineView(Context context, IAttributeSet attrs, int defStyle) 
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize() 
        {
            deduction = 0;
            color = Color.Black;
            strokeWidth = 2;
            textSize = Width;
            IsDimArrow = false;
        }

        public override void Refresh(PointF startPoint, PointF endPoint)
        {
            base.Refresh (startPoint, endPoint);

            float width = Math.Max(startPoint.X, endPoint.X) - Math.Min(startPoint.X, endPoint.X);
            float height = Math.Max(startPoint.Y, endPoint.Y) - Math.Min(startPoint.Y, endPoint.Y);

            // Segment length truncated to whole pixels: start (0,0) and end (30,40) give a view 50
            // pixels wide.
            int length = (int)Math.Sqrt(width * width + height * height);

            FrameLayout.LayoutParams temp = (FrameLayout.LayoutParams)LayoutParameters;
            temp.Width = length;
            temp.Height = DeviceInfoProvider.DpToPxInt(20);

            // The atan of the slope lies between -90 and 90 degrees whichever point is the start,
            // which fits anchoring at the leftmost point. Equal X values give an infinite slope
            // and a rotation of ±90 degrees.
            float lineGradient = (endPoint.Y - startPoint.Y) / (endPoint.X - startPoint.X);

            temp.LeftMargin = (int)(Math.Min(startPoint.X, endPoint.X));

            // The leftmost point's Y less 10dp, so the view's vertical middle, where the line is
            // drawn, sits on that point.
            temp.TopMargin = (int)((Math.Min(startPoint.X, endPoint.X) == startPoint.X ? startPoint.Y : endPoint.Y) - DeviceInfoProvider.DpToPxInt(10));

            // Rotation happens about the left end of the middle line, (0, 10dp), so the left point
            // stays fixed. The factor turns radians into degrees, so a slope of 1 gives 45.
            PivotX = 0;
            PivotY = DeviceInfoProvider.DpToPx(10);
            Rotation = (float)Math.Atan(lineGradient) * 57.29577951F;

            LayoutParameters = temp;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            bool result = base.OnTouchEvent(e);

            if (SketchManager.currentMode == SketchManager.Mode.Move)
            {
                // A touch within Height of either end, the diameter of the handle circles drawn in
                // OnDraw, switches to MovePoint after the base class has handled the event.
                if (e.GetX() < this.Height)
                {
                    SketchManager.currentMode = SketchManager.Mode.MovePoint;
                }

                if (e.GetX() > this.Width - this.Height)
                {
                    SketchManager.currentMode = SketchManager.Mode.MovePoint;
                }
            }

            return result;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            Paint mPaint = new Paint
            {
                Color = color,
                StrokeWidth = strokeWidth
            },
                mTextPaint = new Paint
            { Color = this.color,
                TextSize = this.textSize
            };

            var temp = deduction;

            if (canvas.Width > canvas.Height)
            {
                var middle = canvas.Height / 2;
                // With text, the line leaves a gap centred on the view: the text width plus 10
                // pixels on each side.
                if (text != string.Empty)
                {
                    canvas.DrawLine(temp, middle, canvas.Width / 2 - mTextPaint.MeasureText(text) / 2 - 10,
                        middle, mPaint);
                    canvas.DrawLine(canvas.Width / 2 + mTextPaint.MeasureText(text) / 2 + 10,
                        middle, canvas.Width - temp, middle, mPaint);

                }
                else if (IsDimArrow == false)
                {
                    canvas.DrawLine(temp, middle, canvas.Width - temp, middle, mPaint);
                }
                else
                {
                    // StringWidth is measured once, from "?" with the line paint, and kept for
                    // later draws. The gap then spans it plus 20 pixels on each side.
                    if (StringWidth == 0)
                    {
                        StringWidth = mPaint.MeasureText("?");
                    }
                    canvas.DrawLine(temp, middle, (canvas.Width - temp) / 2 - ((StringWidth)) - 20, middle, mPaint);
                    canvas.DrawLine((canvas.Width + temp) / 2 + StringWidth + 20, middle, canvas.Width - temp, middle, mPaint);
                }

                // Text is centred horizontally. Its baseline sits 0.4 textSize below the middle,
                // which roughly centres it vertically.
                canvas.DrawText(text, canvas.Width / 2 - mTextPaint.MeasureText(text) / 2, canvas.Height / 2 + textSize / 2 * 0.8f, mTextPaint);


                if (drawHandles)
                {
                    var circleHandles = new Paint();
                    circleHandles.SetStyle(Paint.Style.Stroke);
                    // Each handle is a half-transparent white disc of radius Height/2 touching one
                    // end, outlined with a stroke-style paint.
                    canvas.DrawCircle(canvas.Height / 2, canvas.Height / 2, canvas.Height / 2, new Paint { Color = Color.Argb(128, 255, 255, 255) });
                    canvas.DrawCircle(canvas.Height / 2, canvas.Height / 2, canvas.Height / 2, circleHandles);

                    canvas.DrawCircle(canvas.Width - canvas.Height / 2, canvas.Height / 2, canvas.Height / 2, new Paint { Color = Color.Argb(128, 255, 255, 255) });
                    canvas.DrawCircle(canvas.Width - canvas.Height / 2, canvas.Height / 2, canvas.Height / 2, circleHandles);
                }
            }
            else
            {
                // A tall view gets only a plain vertical line, with no text, gap or handles.
                var middle = canvas.Width / 2;
                canvas.DrawLine(middle, temp, middle, canvas.Height - temp, mPaint);
            }
        }
    }
}
