using Android.App;
using Android.OS;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The user's ticket and the web service's address (SettingsProvider.TicketID, ServiceURL), read
	/// by Update, Upload and the background check; stored when the screen is left.
	/// </summary>
	[Activity(Label = "Settings")]
	public class SettingsActivity : Activity
	{
		EditText textTicketID, textServiceURL;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.Pref);
			textTicketID = FindViewById<EditText>(Resource.Id.textTicketID);
			textServiceURL = FindViewById<EditText>(Resource.Id.textServiceURL);
			textTicketID.Text = SettingsProvider.Instance.TicketID;
			textServiceURL.Text = SettingsProvider.Instance.ServiceURL;
		}

		protected override void OnPause()
		{
			base.OnPause();
			SettingsProvider.Instance.TicketID = textTicketID.Text;
			SettingsProvider.Instance.ServiceURL = textServiceURL.Text;
		}
	}
}
