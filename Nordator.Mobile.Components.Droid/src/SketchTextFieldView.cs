/*
 * Draws a text box: coords[0] and coords[1] are opposite corners of a half-transparent filled,
 * bordered rectangle. Its text is drawn one line per newline-separated part, each trimmed to the
 * box width. Refresh and touch handling follow the arrow view. The differences are that hit
 * testing uses the rectangle and a tap opens the popup without arrow mode.
 */
namespace Nordator.Mobile.Components.Droid
{
	using Android.Content;
	using Android.Graphics;
	using Android.Util;
	using Android.Views;
	using System;

	public class SketchTextFieldView : SketchView
	{
		private bool moveStartPoint;
		private bool moveEndPoint;
		private Paint paint;

		public SketchTextFieldView(Context context) : base(context)
		{
			this.Initialize();
		}

		public SketchTextFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			this.Initialize();
		}

		public SketchTextFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			this.Initialize();
		}

		private void Initialize()
		{
			// The border, text and fill colors are separate. The fill is drawn from color at alpha
			// 128.
			this.borderColor = Color.Black;
			this.textColor = Color.Black;
			this.color = Color.Black;
			this.strokeWidth = dp(2);
            this.textSize = dp(20);
            this.circleSize = dp(20);
			// This paint is used only for the text, and OnDraw replaces its color with textColor
			// each time.
			this.paint = new Paint()
			{
				Color = this.color,
				StrokeWidth = this.strokeWidth
			};
		}

		public float strokeWidth { get; set; }

		public Color borderColor { get; set; }

		public Color textColor { get; set; }

		/// <summary>
		/// Same two-point logic as the arrow: the second corner is added once, then overwritten
		/// while dragging.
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
				// Any touch inside the rectangle is a hit, and a touch outside it returns false
				// without changing state.
				if (SketchToolUtils.CheckPointInRect(this.coords, point))
				{
					base.OnTouchEvent(e);
				}
				else
				{
					return false;
				}

				moveStartPoint = true;
				moveEndPoint = true;

				// Only the two stored corners are tested. Pressing the other two drawn handles
				// drags the whole box unless they lie within 10 dp of a stored corner.
				if (SketchToolUtils.CheckPoint(this.coords[0], point, this.dp(10)))
				{
					moveEndPoint = false;
				}

				if (SketchToolUtils.CheckPoint(this.coords[1], point, this.dp(10)))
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
                    var distX = this.lastX - e.GetX();
                    var distY = this.lastY - e.GetY();

                    if (Math.Abs(distX) > this.dp(2))
                    {
                        this.editTextFlag = false;
                    }

                    if (Math.Abs(distY) > this.dp(2))
                    {
                        this.editTextFlag = false;
                    }

                    // Moving one corner past the other is allowed, because OnDraw orders the
                    // corners with Min and Max.
                    this.coords[0] = moveStartPoint ? new PointF(this.coords[0].X - distX, this.coords[0].Y - distY) : this.coords[0];
                    this.coords[1] = moveEndPoint ? new PointF(this.coords[1].X - distX, this.coords[1].Y - distY) : this.coords[1];
                    this.Redraw();
                    this.lastX = e.GetX();
                    this.lastY = e.GetY();
                }

                if (e.Action == MotionEventActions.Up && this.editTextFlag)
                {
                    EditTextPopUp.ShowEditTextPopUp(this.Context, this, this.Resources.GetDrawable(Resource.Drawable.popup_bg));
                }
            }

			return true;
		}

		protected override void OnDraw(Canvas canvas)
		{    
            if (this.coords.Count > 1)
            {
			// Taking the min and max turns the two stored points into top-left and bottom-right,
			// whichever way the box was dragged.
			var x1 = Math.Min(this.coords[0].X, this.coords[1].X);
			var y1 = Math.Min(this.coords[0].Y, this.coords[1].Y);

			var x2 = Math.Max(this.coords[0].X, this.coords[1].X);
			var y2 = Math.Max(this.coords[0].Y, this.coords[1].Y);

			var outerRad = this.circleSize / 2;

			var border = new Paint() { Color = this.borderColor, StrokeWidth = this.strokeWidth };
			var pnt = new Paint() { Color = Color.Argb(128, this.color.R, this.color.G, this.color.B) };

			    canvas.DrawRect(x1, y1, x2, y2, pnt);
			    canvas.DrawLine(x1, y1, x2, y1, border);
			    canvas.DrawLine(x2, y1, x2, y2, border);
			    canvas.DrawLine(x2, y2, x1, y2, border);
			    canvas.DrawLine(x1, y2, x1, y1, border);

               if (this.drawHandles)
    		    {
				    var stPnt = new Paint();
                    stPnt.SetStyle(Paint.Style.Stroke);
				    canvas.DrawCircle(x1, y1, outerRad, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				    canvas.DrawCircle(x1, y1, outerRad, stPnt);
				    canvas.DrawCircle(x1, y2, outerRad, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				    canvas.DrawCircle(x1, y2, outerRad, stPnt);
				    canvas.DrawCircle(x2, y1, outerRad, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				    canvas.DrawCircle(x2, y1, outerRad, stPnt);
				    canvas.DrawCircle(x2, y2, outerRad, new Paint() { Color = Color.Argb(128, 255, 255, 255) });
				    canvas.DrawCircle(x2, y2, outerRad, stPnt);
			    }

			    this.paint.TextSize = this.textSize;
			    this.paint.Color = this.textColor;
			    this.paint.TextAlign = Paint.Align.Center;
			    var measure = x2 - x1;
			    // Splitting an empty text gives one empty line. Lines are spaced evenly at
			    // height/(n+1). For example, a height of 120 with 2 lines gives lines at y1+40 and
			    // y1+80.
			    string[] strSplit = text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
			    var deltaY = (y2 - y1) / (strSplit.Length + 1);
			    for (int i = 0; i < strSplit.Length; i++)
			    {
				    var strMes = this.paint.MeasureText(strSplit[i]);
				    // Characters are cut from the end until the line fits. Only this local copy is
				    // trimmed, and the object's text is left unchanged. The else branch ends the
				    // loop if an empty string still measures too wide.
				    while (strMes > measure)
				    {
					    if (strSplit[i].Length > 0)
					    {
						    strSplit[i] = strSplit[i].Substring(0, strSplit[i].Length - 1);
						    strMes = this.paint.MeasureText(strSplit[i]);
					    }
					    else
					    {
						    strMes = 0 ;
					    }
				    }

				    Path path = new Path();
				    path.MoveTo(x1, y1 + deltaY * (i + 1));
				    path.LineTo(x2, y1 + deltaY * (i + 1));
				    canvas.DrawTextOnPath(strSplit[i], path, 0, textSize / 3, paint);
			    }
            }

			// Unlike the arrow view, the base drawing runs after the box, so anything it paints
			// lands on top.
			base.OnDraw(canvas);
		}
	}
}
