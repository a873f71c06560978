/*
 * Draws an arrow: a line between coords[0] and coords[1] with an arrowhead at each end and
 * optional text placed along the line. Refresh sets or replaces the second point while the arrow
 * is dragged out. In move mode, a drag moves the whole arrow or only the grabbed end. A tap
 * without movement opens the text popup in arrow mode. A touch that misses the line is not
 * consumed.
 */
namespace Nordator.Mobile.Components.Droid
{
	using Android.Content;
	using Android.Graphics;
	using Android.Util;
	using Android.Views;
	using System;
	using System.Linq;

	public class SketchArrowView : SketchView
	{
		/// <summary>
		/// These flags are set on Down. Both stay true for a drag on the body. Touching within 10
		/// dp of one end clears the other end's flag, so only the touched end moves.
		/// </summary>
		private bool moveStartPoint;
		private bool moveEndPoint;
		private Paint paint;

		public SketchArrowView(Context context) : base(context)
		{
			this.Initialize();
		}

		public SketchArrowView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.Initialize();
		}

		public SketchArrowView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			this.Initialize();
		}

		private void Initialize()
		{
			this.deduction = 0;
			this.color = Color.Black;
			this.strokeWidth = dp(2);
            this.textSize = dp(20);
            this.circleSize = dp(20);
			// The barbs spread π/8 to each side of the shaft and are 40 units long, added straight
			// to pixel coordinates without dp scaling.
			ArrowHeadAngle = (float)(Math.PI / 8);
			ArrowHeadLenght = 40f;
			// OnDraw copies this.color into this paint on every draw, but StrokeWidth is set only
			// here.
			this.paint = new Paint()
			{
				Color = this.color,
				StrokeWidth = this.strokeWidth
			};
		}

		public float ArrowHeadAngle { get; set; }
		public float ArrowHeadLenght { get; set; }

		public float StringWidth { get; set; }

		public int deduction { get; set; }

		public float strokeWidth { get; set; }

        public event Action<PointF> StartPointChanged;
        public event Action<PointF> EndPointChanged;
        public event Action<PointF> PositionChanged;

		/// <summary>
		/// The first call adds endPoint as the second point, and later calls overwrite it.
		/// startPoint is only passed on to the base.
		/// </summary>
		public override void Refresh(PointF startPoint, PointF endPoint)
		{
			if (this.coords.Count < 2)
			{
				this.coords.Add(endPoint);
			}
			else
			{
				this.coords[1] = new PointF(endPoint.X, endPoint.Y);
			}

			this.Redraw();
			base.Refresh(startPoint, endPoint);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				var point = new PointF(e.GetX(), e.GetY());
				// A Down counts as a hit only within 10 dp of the line. A miss returns false
				// before any state changes.
				if (SketchToolUtils.CheckPointOnPath(this.coords, point, dp(10)))
				{
					base.OnTouchEvent(e);
				}
				else
				{
					return false;
				}

				moveStartPoint = true;
				moveEndPoint = true;

				// On a short arrow both ends can be within 10 dp of the touch. Then both flags are
				// cleared and a drag moves nothing.
				if (SketchToolUtils.CheckPoint(this.coords[0], point, dp(10)))
				{
					moveEndPoint = false;
				}

				if (SketchToolUtils.CheckPoint(this.coords[1], point, dp(10)))
				{
					moveStartPoint = false;
				}
			}

            if (SketchManager.currentMode == SketchManager.Mode.Move)
            {
                if (e.Action == MotionEventActions.Down)
                {
                    this.lastX = e.GetX();
                    this.lastY = e.GetY();
                    this.editTextFlag = true;
                }

                if (e.Action == MotionEventActions.Move)
                {
                    // The delta is the last position minus the current one, so subtracting it
                    // shifts points with the finger. For example, lastX 100 and now 110 give distX
                    // -10, and X grows by 10.
                    var distX = this.lastX - e.GetX();
                    var distY = this.lastY - e.GetY();

                    // The tap flag is cleared only when a single move step exceeds 2 dp on an
                    // axis. Lastly X and Y are reset each step, so slow drags made of small steps
                    // keep it set.
                    if (Math.Abs(distX) > this.dp(2))
                    {
                        this.editTextFlag = false;
                    }

                    if (Math.Abs(distY) > this.dp(2))
                    {
                        this.editTextFlag = false;
                    }

                    this.coords[0] = moveStartPoint ? new PointF(this.coords[0].X - distX, this.coords[0].Y - distY) : this.coords[0];
                    this.coords[1] = moveEndPoint ? new PointF(this.coords[1].X - distX, this.coords[1].Y - distY) : this.coords[1];
                    this.Redraw();
                    this.lastX = e.GetX();
                    this.lastY = e.GetY();
                }

                // An Up with the flag still set is treated as a tap and opens the text editor with
                // isArrow true.
                if (e.Action == MotionEventActions.Up && this.editTextFlag)
                {
                    EditTextPopUp.ShowEditTextPopUp(this.Context, this, this.Resources.GetDrawable(Resource.Drawable.popup_bg), true);
                }
            }

			return true;
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
			this.paint.Color = this.color;

			if (this.coords.Count > 1)
			{
				if (this.text == string.Empty)
				{
					canvas.DrawLine(this.coords[0].X, this.coords[0].Y, this.coords[1].X, this.coords[1].Y, this.paint);
				}
				else
				{
					Path path = new Path();

					paint.TextSize = this.textSize;
					paint.TextAlign = Paint.Align.Center;
					path.MoveTo(coords[0].X, coords[0].Y);
					path.LineTo(coords[1].X, coords[1].Y);

					float distance = (float)Math.Sqrt((coords[1].X - coords[0].X) * (coords[1].X - coords[0].X) + (coords[1].Y - coords[0].Y) * (coords[1].Y - coords[0].Y));
					float textWidth = paint.MeasureText(text);

					// If the text doesn't fit with a textSize margin on each side, the full line
					// is drawn and the text is raised half a text size above it. For example,
					// distance 200 and textSize 20 give a threshold of 160, so text 170 wide goes
					// above.
					if (textWidth > distance - textSize * 2)
					{
						canvas.DrawLine(this.coords[0].X, this.coords[0].Y, this.coords[1].X, this.coords[1].Y, this.paint);
						canvas.DrawTextOnPath(this.text, path, 0, -textSize / 2, paint);
					}
					else
					{
						// Otherwise the line is split around a gap of textWidth centred on the
						// midpoint. For example, distance 200 and width 100 give a part of 50 and
						// a delta of 0.25. The part then grows to 150, giving a delta of 0.75, so
						// the line covers 0–25% and 75–100%.
						var part = (distance / 2f) - (textWidth / 2f);
						var delta = part / distance;

						var x = this.coords[0].X * (1 - delta) + delta * this.coords[1].X;
						var yline = this.coords[0].Y * (1 - delta) + delta * this.coords[1].Y;

						canvas.DrawLine(this.coords[0].X, this.coords[0].Y, x, yline, this.paint);

						part += textWidth;
						delta = part / distance;

						x = this.coords[0].X * (1 - delta) + delta * this.coords[1].X;
						yline = this.coords[0].Y * (1 - delta) + delta * this.coords[1].Y;

						canvas.DrawLine(x, yline, this.coords[1].X, this.coords[1].Y, this.paint);

						// Shifting down by a third of the text size lowers the baseline so the
						// text sits roughly centred in the gap.
						canvas.DrawTextOnPath(this.text, path, 0, textSize / 3, paint);
					}
				}

				this.DrawArrowHead(new PointF(this.coords[0].X, this.coords[0].Y), new PointF(this.coords[1].X, this.coords[1].Y), canvas);
				this.DrawArrowHead(new PointF(this.coords[1].X, this.coords[1].Y), new PointF(this.coords[0].X, this.coords[0].Y), canvas);
			}

			// Each handle is a half-transparent white disc outlined with a default stroke paint.
			if (this.drawHandles)
			{
				var stPnt = new Paint();
				stPnt.SetStyle(Paint.Style.Stroke);
				canvas.DrawCircle(this.coords[0].X, this.coords[0].Y, this.circleSize / 2, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				canvas.DrawCircle(this.coords[0].X, this.coords[0].Y, this.circleSize / 2, stPnt);
				canvas.DrawCircle(this.coords[1].X, this.coords[1].Y, this.circleSize / 2, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				canvas.DrawCircle(this.coords[1].X, this.coords[1].Y, this.circleSize / 2, stPnt);
			}
		}

		/// <summary>
		/// Draws two barbs from point1 toward point2. Atan gives the slope angle in (-π/2, π/2),
		/// and flipping both signs when point1 lies right of point2 turns the direction by π. For
		/// example, point1 (0,0) and point2 (100,0) give rad 0 and a sign of 1, so the barbs end
		/// near (37, ±15).
		/// </summary>
		private void DrawArrowHead(PointF point1, PointF point2, Canvas canvas)
		{
			float endX, endY;

			var gradient = (point1.Y - point2.Y) / (point1.X - point2.X);
			var rad = (float)Math.Atan(gradient);
			var xorient = point1.X - point2.X < 0 ? 1 : -1;
			var yorient = point1.X - point2.X < 0 ? 1 : -1;
			endX = point1.X + xorient * (float)Math.Cos(rad + this.ArrowHeadAngle) * ArrowHeadLenght;
			endY = point1.Y + yorient * (float)Math.Sin(rad + this.ArrowHeadAngle) * ArrowHeadLenght;
			canvas.DrawLine(point1.X, point1.Y, endX, endY, this.paint);

			endX = point1.X + xorient * (float)Math.Cos(rad - this.ArrowHeadAngle) * ArrowHeadLenght;
			endY = point1.Y + yorient * (float)Math.Sin(rad - this.ArrowHeadAngle) * ArrowHeadLenght;
			canvas.DrawLine(point1.X, point1.Y, endX, endY, this.paint);
		}
	}
}
