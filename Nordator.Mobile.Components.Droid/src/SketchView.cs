namespace Nordator.Mobile.Components.Droid
{
	using System;
	using System.Collections.Generic;
	using Android.Content;
	using Android.Graphics;
	using Android.Util;
	using Android.App;
	using Android.Views;
	using Android.Widget;

	/// <summary>
	/// Sketch view.
	/// </summary>
	public class SketchView : TextView
	{
		/// <summary>
		/// Last touch X-coordinate.
		/// </summary>
		protected float lastX;
		/// <summary>
		/// Last touch Y-coordinate.
		/// </summary>
		protected float lastY;
		/// <summary>
		/// The edit text flag.
		/// </summary>
		protected bool editTextFlag;
		/// <summary>
		/// The display metrics.
		/// </summary>
		protected DisplayMetrics displayMetrics = new DisplayMetrics ();
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.SketchView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public SketchView (Context context) : base (context)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.SketchView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public SketchView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.SketchView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyle">Def style.</param>
		public SketchView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize ()
		{
			((Activity)this.Context).WindowManager.DefaultDisplay.GetMetrics (displayMetrics);

			this.drawHandles = false;
			this.text = String.Empty;
		}
		/// <summary>
		/// dp the specified value.
		/// </summary>
		/// <param name="value">Value.</param>
		protected int dp (int value)
		{
			// Truncates toward zero; at density 1.5, dp(15) gives 22, not 23.
			return (int)(value * displayMetrics.Density);
		}
		/// <summary>
		/// Redraw this instance.
		/// </summary>
		public void Redraw ()
		{
			this.Invalidate ();
		}
		/// <summary>
		/// Refresh the specified startPoint and endPoint.
		/// </summary>
		/// <param name="startPoint">Start point.</param>
		/// <param name="endPoint">End point.</param>
		public virtual void Refresh (PointF startPoint, PointF endPoint)
		{
		}
		/// <summary>
		/// On touch event.
		/// </summary>
		/// <param name="e">Touch event arguments.</param>
		public override bool OnTouchEvent (MotionEvent e)
		{
			// The first touch selects this view and clears the handles of every other element;
			// later touches on the same view switch to Move.
			if (SketchManager.currentObject != this) {
				SketchManager.RemoveAllHandles ();
				SketchManager.currentObject = this;
				this.drawHandles = true;
				this.Redraw ();
				SketchManager.currentMode = SketchManager.Mode.Edit;
			} else {
				SketchManager.currentMode = SketchManager.Mode.Move;
			}
			Log.Debug (this.Class.Name, SketchManager.currentObject.ToString ());
			Log.Debug (this.Class.SimpleName, e.Action.ToString ());
			// Returning false consumes no gesture, so after ACTION_DOWN this view gets no further
			// move or up events.
			return false;
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Nordator.Mobile.Components.Droid.SketchView"/> draw handles.
		/// </summary>
		/// <value><c>true</c> if draw handles; otherwise, <c>false</c>.</value>
		public bool drawHandles { get; set; }
		/// <summary>
		/// Gets or sets the size of the circle.
		/// </summary>
		/// <value>The size of the circle.</value>
		public float circleSize { set; get; }
		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		public Color color { set; get; }
		/// <summary>
		/// Gets or sets the size of the text.
		/// </summary>
		/// <value>The size of the text.</value>
		public float textSize { set; get; }
		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string text { set; get; }
		/// <summary>
		/// Gets or sets the coordinates.
		/// </summary>
		/// <value>The coordinates.</value>
		public List<PointF> coords { set; get; }
	}
}
