/*
 * Shows a freehand polyline stored in coords and lets the user drag it. OnDraw draws the line as
 * segments between consecutive points and, while drawHandles is set, a framed bounding box around
 * them. OnTouchEvent accepts a gesture only if it starts within dp(20) of the path. In Move mode,
 * each Move event shifts every point by the finger's travel since the previous event and redraws.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Nordator.Mobile.Components.Droid
{
    using PointF = Android.Graphics.PointF;
    public class FreeLineView : SketchView
    {
        int counter;

        public FreeLineView(Context context)
            : base(context)
        {
            Initialize();
        }

        public FreeLineView(Context context, IAttributeSet attrs) 
            : base(context, attrs)
        {
            Initialize();
        }

        public FreeLineView(Context context, IAttributeSet attrs, int defStyle) 
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public override void Refresh(PointF startPoint, PointF endPoint)
        {
            Redraw();

            base.Refresh(startPoint, endPoint);
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (drawHandles)
            {
                Paint blackLinePaint = new Paint() { StrokeWidth = 1, Color = Color.Black };
                Paint whiteLinePaint = new Paint() { StrokeWidth = 1, Color = Color.White };

                // Copies, so the min/max and the one-pixel steps below leave the stored points
                // alone. This throws if coords is empty.
                PointF tl = new PointF(coords[0].X, coords[0].Y);
                PointF br = new PointF(coords[0].X, coords[0].Y);

                foreach (PointF p in coords)
                {
                    tl.X = Math.Min(tl.X, p.X);
                    tl.Y = Math.Min(tl.Y, p.Y);

                    br.X = Math.Max(br.X, p.X);
                    br.Y = Math.Max(br.Y, p.Y);
                }

                // Draws three nested rectangles, each one pixel further out, in black, white and
                // black, so the frame shows against both light and dark content.
                for (int i = 0; i < 3; i++)
                {
                    canvas.DrawLine(tl.X, tl.Y, br.X, tl.Y, (i == 1 ? whiteLinePaint : blackLinePaint));
                    canvas.DrawLine(br.X, tl.Y, br.X, br.Y, (i == 1 ? whiteLinePaint : blackLinePaint));
                    canvas.DrawLine(br.X, br.Y, tl.X, br.Y, (i == 1 ? whiteLinePaint : blackLinePaint));
                    canvas.DrawLine(tl.X, br.Y, tl.X, tl.Y, (i == 1 ? whiteLinePaint : blackLinePaint));

                    tl.X -= 1;
                    tl.Y -= 1;

                    br.X += 1;
                    br.Y += 1;
                }
            }

            Paint mPaint = new Paint()
            {
                StrokeWidth = dp(2),
                Color = color
            };

            // A single point draws nothing. The first pass of the loop below draws a zero-length
            // segment from coords[0] to itself.
            if (coords.Count >= 2)
            {
                PointF prev = coords[0];

                foreach (PointF temp in coords)
                {
                    canvas.DrawLine(prev.X, prev.Y, temp.X, temp.Y, mPaint);

                    prev = temp;
                }
            }

            base.OnDraw(canvas);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // On Down the touch is tested against the path. A miss returns false, so this view
            // gets no further events of that gesture and the touch can reach views below. A hit
            // runs SketchView's handling and continues.
            if (e.Action == MotionEventActions.Down)
            {
                PointF point = new PointF(e.GetX(), e.GetY());
                if (SketchToolUtils.CheckPointOnPath(coords, point, dp(20)))
                {
                    base.OnTouchEvent(e);
                }
                else
                {
                    return false;
                }
            }

            if (SketchManager.currentMode == SketchManager.Mode.Move)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    lastX = e.GetX();
                    lastY = e.GetY();
                    // editTextFlag is set true on each Down and cleared once any single Move step
                    // exceeds dp(2) on either axis.
                    editTextFlag = true;
                }
                else if (e.Action == MotionEventActions.Move)
                {
                    // The distances are last minus current, so they are subtracted from each
                    // point: a finger going from X 100 to 110 gives distX -10 and moves every
                    // point 10 to the right.
                    float distX = lastX - e.GetX();
                    float distY = lastY - e.GetY();

                    if (Math.Abs(distX) > dp(2)) editTextFlag = false;
                    if (Math.Abs(distY) > dp(2)) editTextFlag = false;

                    for (int i = 0; i < coords.Count; i++)
                    {
                        // Each entry is replaced with a new PointF rather than changed in place.
                        coords[i] = new PointF(coords[i].X - distX, coords[i].Y - distY);
                    }

                    Redraw();

                    lastX = e.GetX();
                    lastY = e.GetY();
                }
            }
            return true;
        }
    }
}
