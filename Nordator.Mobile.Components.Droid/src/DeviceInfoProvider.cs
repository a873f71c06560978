namespace Nordator.Mobile.Components.Droid
{
	using System;
	using Android.Util;
	using Android.Content;
	using Android.App;
	using Android.Webkit;

	/// <summary>
	/// Static helpers for screen size and unit conversion; dispMetr has to be assigned before any
	/// method that reads it is called.
	/// </summary>
	public static class DeviceInfoProvider
	{
		static DeviceInfoProvider()
		{}
		/// <summary>
		/// Gets or sets the screen size.
		/// </summary>
		/// <value>The screen size.</value>
		public static DisplayMetrics dispMetr { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is tablet.
		/// </summary>
		/// <value><c>true</c> if this instance is tablet; otherwise, <c>false</c>.</value>
		public static bool isTablet { get; set; }
		/// <summary>
		/// Checks the is tablet.
		/// </summary>
		/// <returns><c>true</c>, if is tablet was checked, <c>false</c> otherwise.</returns>
		/// <param name="context">Context.</param>
		public static bool checkIsTablet (Context context)
		{
			// Creates a WebView only to read its user agent string, which is costly; call this
			// once and keep the answer in isTablet. The WebView is destroyed once read.
			WebView webview = new WebView (context);
			String userAgent = webview.Settings.UserAgentString;
			webview.Destroy ();
			// Tablet detection relies solely on the user agent: any agent that lacks "Mobile" is
			// treated as a tablet.
			if (userAgent.Contains ("Mobile"))
				return false;
			else
				return true;
		}
		/// <summary>
		/// Returns device screen width.
		/// </summary>
		public static float ScreenWidth ()
		{
			// Gives the width in dp, for example 1080 px at density 3 gives 360.
			return dispMetr.WidthPixels / dispMetr.Density;
		}
		/// <summary>
		/// Returns device screen height.
		/// </summary>
		public static float ScreenHeight ()
		{
			return dispMetr.HeightPixels / dispMetr.Density;
		}
		/// <summary>
		/// Returns dp value in pixels.
		/// </summary>
		/// <param name="dp">dp value</param>
		public static float DpToPx (float dp)
		{
			return TypedValue.ApplyDimension (ComplexUnitType.Dip, dp, dispMetr);
		}
		/// <summary>
		/// Returns dp value in pixels as int.
		/// </summary>
		/// <param name="dp">dp value</param>
		public static int DpToPxInt (float dp)
		{
			// Rounds to the nearest integer, unlike the truncating dp helpers in the views.
			return Convert.ToInt32( TypedValue.ApplyDimension (ComplexUnitType.Dip, dp, dispMetr));
		}
	}
}
