/*
 * Draws a status icon scaled to the view's canvas: a red circle with an exclamation mark for
 * Error, an orange triangle with a black exclamation mark for Warning, an orange circle with three
 * dots for Incomplete, and a green circle with a tick for OK. Setting IndicatorStatus invalidates
 * the view so that OnDraw repaints with the new status. A new view starts as Error.
 */
using System;
using System.Linq;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using Android.Views;

using Nordator.Mobile.Components.Droid;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	public class StatusIndicatorView : View
	{

		public enum Status
		{
			Error = 0,
			Warning = 1,
			Incomplete = 2,
			OK = 3
		}


		private Paint paint;
		private Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();

		public StatusIndicatorView(Android.Content.Context context) : base(context) {
			Initialize();
		}

		public StatusIndicatorView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) {
			Initialize();
		}

		public StatusIndicatorView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
			Initialize();
		}


		private void Initialize() {
			// The cast requires the view to be created with an Activity as its context, otherwise
			// it throws.
			displayMetrics = ((Android.App.Activity)Context).Resources.DisplayMetrics;
			_IndicatorStatus = Status.Error;
			paint = new Paint();
		}

		private int dp(int value) {
			return (int)(value * displayMetrics.Density);
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Status _IndicatorStatus;
		public Status IndicatorStatus {
			get {
				return _IndicatorStatus;
			}
			// Setting the status redraws the icon.
			set {
				_IndicatorStatus = value;
				Invalidate();
			}
		}

		protected override void OnDraw(Android.Graphics.Canvas canvas) {
			// The stroke width is a tenth of the canvas width by integer division (a 96-pixel
			// canvas gives 9), and it also sets the size of each drawn point, so the dots and the
			// exclamation point scale with the view.
			paint.StrokeWidth = canvas.Width / 10;

			switch (IndicatorStatus) {
				case Status.Error:
					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.Red);
					DrawCircle(canvas);

					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.White);
					canvas.DrawLine(canvas.Width / 2, canvas.Height / 7, canvas.Width / 2, canvas.Height * 2 / 3, paint);					
					canvas.DrawPoint(canvas.Width / 2, canvas.Height * 4 / 5, paint);
					break;

				case Status.Warning:
					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.Orange);
					DrawTriangle(canvas);

					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.Black);
					canvas.DrawLine(canvas.Width / 2, canvas.Height / 4, canvas.Width / 2, canvas.Height * 2 / 3, paint);
					canvas.DrawPoint(canvas.Width / 2, canvas.Height * 4 / 5, paint);
					break;

				case Status.Incomplete:
					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.Orange);
					DrawCircle(canvas);

					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.White);
					canvas.DrawPoint(canvas.Width / 3, canvas.Height * 2 / 3, paint);
					canvas.DrawPoint(canvas.Width / 2, canvas.Height * 2 / 3, paint);
					canvas.DrawPoint(canvas.Width * 2 / 3, canvas.Height * 2 / 3, paint);

					break;

				case Status.OK:
					paint.Color = ColorProvider.FromRGB(new Nordator.Mobile.Components.RGBColor(50, 205, 50));
					DrawCircle(canvas);

					paint.Color = ColorProvider.FromRGB(Nordator.Mobile.Components.OrgaColors.White);
					// The two tick strokes overlap by a quarter stroke width at the bottom corner:
					// with width 100 and stroke 10, the first ends at x 52.5 and the second starts
					// at x 47.5, both at y 75.
					canvas.DrawLine(canvas.Width / 4, canvas.Height / 2, canvas.Width / 2 + paint.StrokeWidth / 4, canvas.Height * 3 / 4, paint);
					canvas.DrawLine(canvas.Width / 2 - paint.StrokeWidth / 4, canvas.Height * 3 / 4, canvas.Width * 3 / 4, canvas.Height / 4, paint);

					break;
			}
		}

		/// <summary>
		/// A separate anti-aliased fill paint in the current colour fills the triangle from the top
		/// centre to both bottom corners, so the shared paint's settings are left untouched.
		/// </summary>
		private void DrawTriangle(Canvas canvas) {
			Paint p = new Paint(PaintFlags.AntiAlias);
			p.StrokeWidth = 2;
			p.SetStyle(Paint.Style.FillAndStroke);
			p.AntiAlias = true;
			p.Color = this.paint.Color;			
			Android.Graphics.Path path = new Android.Graphics.Path();
			path.MoveTo(canvas.Width / 2, 0);
			path.LineTo(0, canvas.Height);
			path.LineTo(canvas.Width, canvas.Height);
			path.Close();
			canvas.DrawPath(path, p);
		}

		private void DrawCircle(Canvas canvas) {
			// The radius is half the shorter side, so the circle touches the shorter edges; a 120
			// by 80 canvas gives radius 40 centred at 60, 40.
			canvas.DrawCircle(canvas.Width / 2, canvas.Height / 2, Math.Min(canvas.Width / 2, canvas.Height / 2), paint);
		}

	}
}
