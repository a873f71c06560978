namespace Nordator.Mobile.Components.Droid
{
	using System;
	using Android.Content;
	using Android.Util;
	using Android.Graphics;
	using Android.Views;
	using Android.Widget;

	/// <summary>
	/// Text field view.
	/// </summary>
	public class TextFieldView : SketchView
	{
		/// <summary>
		/// The circle touch threshold.
		/// </summary>
		private float treshold;
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.TextFieldView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public TextFieldView (Context context) : base (context)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.TextFieldView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public TextFieldView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.TextFieldView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyle">Def style.</param>
		public TextFieldView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize ()
		{
			// The fill alpha set here is not used as such: OnDraw always redraws the fill at alpha
			// 128 from only the RGB of color.
			this.color = Color.Argb (128, 0, 255, 0);
			this.borderColor = Color.Black;
			this.textColor = Color.Black;
			this.textSize = 20f;
			this.strokeWidth = 2f;
			// Handle diameter in pixels, scaled by screen density; the touch zones in OnTouchEvent
			// are twice this size.
			this.circleSize = dp (20);
		}
		/// <summary>
		/// Gets or sets the color of the border.
		/// </summary>
		/// <value>The color of the border.</value>
		public Color borderColor { set; get; }
		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		/// <value>The color of the text.</value>
		public Color textColor { set; get; }
		/// <summary>
		/// Gets or sets the width of the stroke.
		/// </summary>
		/// <value>The width of the stroke.</value>
		public float strokeWidth { set; get; }
		/// <summary>
		/// On position changed event handle.
		/// </summary>
		public event Action<PointF, PointF> PositionChanged;
		/// <summary>
		/// Refresh the specified startPoint and endPoint.
		/// </summary>
		/// <param name="startPoint">Start point.</param>
		/// <param name="endPoint">End point.</param>
		public override void Refresh (PointF startPoint, PointF endPoint)
		{
			// The base does nothing, so this override alone turns the two corner points into size
			// and position.
			base.Refresh (startPoint, endPoint);
			// The points may arrive in any order, so the box is built from the min and max of each
			// axis; for example (50,80) and (10,20) give margins 10,20 and size 40x60.
			float x1 = Math.Min (startPoint.X, endPoint.X);
			float y1 = Math.Min (startPoint.Y, endPoint.Y);
			float x2 = Math.Max (startPoint.X, endPoint.X);
			float y2 = Math.Max (startPoint.Y, endPoint.Y);
			// Convert.ToInt32 rounds to the nearest integer, so a fractional coordinate can shift
			// the box by one pixel.
			int width = Convert.ToInt32 (x2 - x1);
			int height = Convert.ToInt32 (y2 - y1);
			FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams (width, height);
			layoutParams.LeftMargin = Convert.ToInt32 (x1);
			layoutParams.TopMargin = Convert.ToInt32 (y1);
			// Assumes the parent is a FrameLayout, because position is carried in the margins.
			this.LayoutParameters = layoutParams;
		}
		/// <summary>
		/// On touch event.
		/// </summary>
		/// <param name="e">Touch event arguments.</param>
		public override bool OnTouchEvent (MotionEvent e)
		{
			// The base call must run first: it makes this view current and sets Move mode only
			// when it was already selected, so the corner check below runs only on a second touch.
			bool value = base.OnTouchEvent (e);
			// Corners are normalised before the mode changes, so a drag that crossed the box over
			// itself still starts from the top left and bottom right.
			SortCoords ();

			if (SketchManager.currentMode == SketchManager.Mode.Move) {
				// A corner zone is twice the handle diameter square, measured from the view's own
				// edges in view-local touch coordinates.
				treshold = (circleSize * 2f);
				if (e.GetX() <= treshold && e.GetY() <= treshold)
				{
					SketchManager.currentMode = SketchManager.Mode.MoveLeftTopPoint;
				}
				// These checks are not exclusive: on a view smaller than two zones across, a later
				// match overwrites an earlier one, so the bottom right corner wins.
				if (e.GetX() >= (this.Width - treshold) && e.GetY() <= treshold)
				{
					SketchManager.currentMode = SketchManager.Mode.MoveRightTopPoint;
				}
				if (e.GetX() <= treshold && e.GetY() >= (this.Height - treshold))
				{
					SketchManager.currentMode = SketchManager.Mode.MoveLeftBottomPoint;
				}
				if (e.GetX() >= (this.Width - treshold) && e.GetY() >= (this.Height - treshold))
				{
					SketchManager.currentMode = SketchManager.Mode.MoveRightBottomPoint;
				}
			}
			return value;
		}
		/// <summary>
		/// Sorts the coords.
		/// </summary>
		private void SortCoords ()
		{
			// Expects coords to hold at least two points; it is never created here, so it must be
			// filled before the first touch.
			var tl = coords[0];
			var br = coords[1];
			coords[0] = new PointF (Math.Min (tl.X, br.X), Math.Min (tl.Y, br.Y));
			coords[1] = new PointF (Math.Max (tl.X, br.X), Math.Max (tl.Y, br.Y));
		}
		/// <summary>
		/// On draw event.
		/// </summary>
		/// <param name="canvas">Canvas for drawing.</param>
		protected override void OnDraw (Canvas canvas)
		{
			// Copies the stored text and size into the TextView itself so that base.OnDraw paints
			// them on top of the box.
			this.Text = text;
			this.TextSize = textSize;
			float radius = circleSize / 2;

			Paint border = new Paint ();
			border.StrokeWidth = strokeWidth;
			border.Color = borderColor;

			Paint back = new Paint ();
			back.Color = Color.Argb (128, color.R, color.G, color.B);

			// Fill first, then border, then handles, then the text from the base class, so each
			// layer draws over the one before it.
			canvas.DrawRect (0, 0, canvas.Width, canvas.Height, back);
			canvas.DrawLine (0, 0, canvas.Width, 0, border);
			canvas.DrawLine (canvas.Width, 0, canvas.Width, canvas.Height, border);
			canvas.DrawLine (canvas.Width, canvas.Height, 0, canvas.Height, border);
			canvas.DrawLine (0, canvas.Height, 0, 0, border);

			// Only the currently selected view has drawHandles set, so only it shows its four
			// corner circles.
			if (drawHandles) {
				Paint cborder = new Paint ();
				cborder.SetStyle (Paint.Style.Stroke);

				// Each handle is drawn twice: a half-transparent white fill, then an outline in
				// the default paint color.
				canvas.DrawCircle (radius, radius, radius, new Paint { Color = Color.Argb (128, 255, 255, 255) });
				canvas.DrawCircle (radius, radius, radius, cborder);
				canvas.DrawCircle (canvas.Width - radius, radius, radius, new Paint { Color = Color.Argb (128, 255, 255, 255) });
				canvas.DrawCircle (canvas.Width - radius, radius, radius, cborder);
				canvas.DrawCircle (canvas.Width - radius, canvas.Height - radius, radius, new Paint { Color = Color.Argb (128, 255, 255, 255) });
				canvas.DrawCircle (canvas.Width - radius, canvas.Height - radius, radius, cborder);
				canvas.DrawCircle (radius, canvas.Height - radius, radius, new Paint { Color = Color.Argb (128, 255, 255, 255) });
				canvas.DrawCircle (radius, canvas.Height - radius, radius, cborder);
			}
			base.OnDraw(canvas);    

		}
	}
}
