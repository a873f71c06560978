/*
 * Draws a double-headed dimension arrow through the middle of the view, across its full width, or
 * its full height when IsHorizontal is false. Initialize sets density-scaled defaults, and the
 * setters only store values, which OnDraw reads on each draw. OnDraw builds the two end points and
 * draws CommentText beside the line. It then draws the shaft either whole or split around Text,
 * and finally calls DrawArrowHead once for each end. DrawArrowHead recomputes ArrowHeadLenght from
 * the canvas on every call, so a value set from outside is replaced at the next draw.
 */
using System;
using Android.Views;
using Android.Graphics;
using System.Collections.Generic;
using Android.Util;
using Android.App;
using Android.Content;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class SectionArrowView : View
    {
        Paint paint;

        DisplayMetrics displayMetrics = new DisplayMetrics();

        public SectionArrowView(Context context) : base(context)
        {
            Initialize();
        }

        public SectionArrowView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SectionArrowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

		private void Initialize()
        {
			// The view's Context must be an Activity, because it is cast here during construction.
			displayMetrics = ((Activity)Context).Resources.DisplayMetrics;
			paint = new Paint();
            // Both defaults are converted to pixels through dp: a 1 dp line and 12 dp text.
            LineWidth = dp(1);
            LineColor = Color.Black;
            TextColor = Color.Black;
            Text = "";
            CommentText = "";
            TextSize = dp(12);
            // PI/8 radians (22.5 degrees) is the angle between each barb and the shaft.
            ArrowHeadAngle = (float)(Math.PI / 8);
            IsHorizontal = true;
        }

		private int dp(int value)
		{
			return (int)(value * displayMetrics.Density);
		}

        Color lineColor;
        public Color LineColor
        {
            get 
            {
                return lineColor;
            }
            set
            {
                lineColor = value;
            }
        }

        Color textColor;
        public Color TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
            }
        }

        float lineWidth;
        public float LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        int textSize;
        public int TextSize
        {
            get
            {
                return textSize;
            }
            set
            {
                textSize = value;
            }
        }

        string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        string commentText;
        public string CommentText
        {
            get
            {
                return commentText;
            }
            set
            {
                commentText = value;
            }
        }

        bool isHorizontal;
        public bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                isHorizontal = value;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            List<PointF> list = new List<PointF>();
            if (IsHorizontal)
            {
                // Canvas sizes are integers, so halving truncates; e.g. a 45-pixel-high canvas
                // puts the line at y = 22.
                list.Add(new PointF(0, canvas.Height / 2));
                list.Add(new PointF(canvas.Width, canvas.Height / 2));
            }
            else
            {
                list.Add(new PointF(canvas.Width / 2, 0));
                list.Add(new PointF(canvas.Width / 2, canvas.Height));                
            }

            paint.Color = LineColor;
            paint.StrokeWidth = LineWidth;
            paint.TextSize = TextSize;
            paint.TextAlign = Paint.Align.Center;

            // The path runs left to right when horizontal but bottom to top when vertical, so any
            // text drawn on it follows that direction.
            Path path = new Path();
            if (IsHorizontal)
            {
                path.MoveTo(list[0].X, list[0].Y);
                path.LineTo(list[1].X, list[1].Y);
            }
            else
            {
                path.MoveTo(list[1].X, list[1].Y);
                path.LineTo(list[0].X, list[0].Y);
            }
            // The positive offset places CommentText 1.5 × TextSize away from the line, below it
            // when horizontal.
            canvas.DrawTextOnPath(CommentText, path, 0, TextSize * 1.5f, paint);

            if (Text == "") // there is no text
            {
                canvas.DrawLine(list[0].X, list[0].Y, list[1].X, list[1].Y, paint);
            }
            else 
            {
                // Because the points share one coordinate, this equals the canvas width when
                // horizontal or its height when vertical.
                float lenght = (float)Math.Sqrt((list[1].X - list[0].X) * (list[1].X - list[0].X) + (list[1].Y - list[0].Y) * (list[1].Y - list[0].Y));
                float textWidth = paint.MeasureText(Text);
                // Text must leave at least one TextSize of line on each side; e.g. with a length
                // of 300 and TextSize 24, it fits only if it measures at most 252 pixels.
                if (textWidth > lenght - (TextSize * 2)) // the text is too big
                {
                    canvas.DrawLine(list[0].X, list[0].Y, list[1].X, list[1].Y, paint);
                    // When the text does not fit, the full line is drawn and a negative offset
                    // lifts the text half a TextSize off the line.
                    canvas.DrawTextOnPath(Text, path, 0, -TextSize / 2, paint);
                }
                else // the text will fit
                {
                    // Centres a gap as wide as the text: d is where the text starts, t is its
                    // fraction of the length, and x, y interpolate between the ends. E.g. length
                    // 300 and text 100 give d = 100 and t = 1/3.
                    float d = lenght / 2 - textWidth / 2;
                    float t = d / lenght;
                    float x = list[0].X * (1 - t) + t * list[1].X;
                    float y = list[0].Y * (1 - t) + t * list[1].Y;

                    canvas.DrawLine(list[0].X, list[0].Y, x, y, paint);

                    // Moves past the text; in the example, d = 200 and t = 2/3, so the second
                    // segment runs from 200 to 300.
                    d += textWidth;
                    t = d / lenght;
                    x = list[0].X * (1 - t) + t * list[1].X;
                    y = list[0].Y * (1 - t) + t * list[1].Y;
                    canvas.DrawLine(x, y, list[1].X, list[1].Y, paint);

                    // A small positive offset of TextSize / 3 (integer division) lowers the
                    // baseline so the text sits across the gap in the line.
                    canvas.DrawTextOnPath(Text, path, 0, TextSize / 3, paint);
                }
            }

            // Each call draws the barbs at its first point, aimed back along the shaft toward the
            // second point.
            DrawArrowHead(list[0], list[1], canvas);
            DrawArrowHead(list[1], list[0], canvas);
        }

        private void DrawArrowHead(PointF point1, PointF point2, Canvas canvas)
        {
            // Barbs are a quarter of the cross-axis size; e.g. a 40-pixel-high horizontal view
            // gives 10-pixel barbs.
            ArrowHeadLenght = IsHorizontal ? canvas.Height / 4 : canvas.Width / 4;
            float x2,y2;
            
            // A horizontal shaft gives slope 0. A vertical shaft divides by zero in floats, giving
            // ±infinity, so Atan returns ±π/2 rather than throwing.
            float m = (point1.Y - point2.Y) / (point1.X - point2.X);
            float a = (float)Math.Atan(m);
            // Atan only covers −π/2 to π/2, so both signs are flipped unless point2 lies to the
            // right; this also turns vertical barbs toward point2.
            int cos = point1.X - point2.X < 0 ? 1 : -1;
            int sin = point1.X - point2.X < 0 ? 1 : -1;

            // Rotating by +ArrowHeadAngle and then by −ArrowHeadAngle puts one barb on each side;
            // e.g. at the left end, a = 0, and the barbs end at (L·cos 22.5°, ±L·sin 22.5°) from
            // the tip.
            x2 = point1.X + cos * (float)Math.Cos(a + ArrowHeadAngle) * ArrowHeadLenght;
            y2 = point1.Y + sin * (float)Math.Sin(a + ArrowHeadAngle) * ArrowHeadLenght;

            canvas.DrawLine(point1.X, point1.Y, x2, y2, paint);

            x2 = point1.X + cos * (float)Math.Cos(a - ArrowHeadAngle) * ArrowHeadLenght;
            y2 = point1.Y + sin * (float)Math.Sin(a - ArrowHeadAngle) * ArrowHeadLenght;

            canvas.DrawLine(point1.X, point1.Y, x2, y2, paint);
        }

        float arrowHeadAngle;
        public float ArrowHeadAngle
        {
            get
            {
                return arrowHeadAngle;
            }
            set
            {
                arrowHeadAngle = value;
            }
        }

        float arrowHeadLenght;
        public float ArrowHeadLenght
        {
            get
            {
                return arrowHeadLenght;
            }
            set
            {
                arrowHeadLenght = value;
            }
        }
    }
}
