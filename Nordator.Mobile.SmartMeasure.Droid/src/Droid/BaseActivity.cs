/*
 * Base activity that caches the screen's display metrics on creation so subclasses can turn
 * density-independent sizes into pixels with dp, which truncates (15 at density 1.5 gives 22).
 */
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	[Activity(Label = "BaseActivity")]
	public class BaseActivity : Activity
	{
		private Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
		protected override void OnCreate(Bundle savedInstanceState)
		{
			displayMetrics = Resources.DisplayMetrics;
			base.OnCreate(savedInstanceState);
		}

		protected int dp(int value)
		{
			return (int)(value * displayMetrics.Density);
		}
	}
}
