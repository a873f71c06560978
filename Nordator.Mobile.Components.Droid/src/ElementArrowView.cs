namespace Nordator.Mobile.Components.Droid
{
	using Android.Content;
	using Android.Util;

	/// <summary>
	/// Element arrow view.
	/// </summary>
	public class ElementArrowView : ArrowView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.ElementArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public ElementArrowView (Context context) : base (context)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.ElementArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public ElementArrowView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Nordator.Mobile.Components.Droid.ElementArrowView"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyle">Def style.</param>
		public ElementArrowView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		private void Initialize ()
		{
		}
		/// <summary>
		/// On touch event.
		/// </summary>
		/// <param name="e">Touch event arguments.</param>
		public override bool OnTouchEvent (Android.Views.MotionEvent e)
		{
			// Consumes every touch so that events over the arrow never reach views below it.
			return true;
		}
	}
}
