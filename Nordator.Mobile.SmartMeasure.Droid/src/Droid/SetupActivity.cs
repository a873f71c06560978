/*
 * Runs a first-start setup screen that collects the measuring unit, a feedback opt-in and whether
 * to install a demo project, stores the choices in SettingsProvider and then opens MainActivity.
 * The OK button hides itself and adds a spinner, and the work is posted to that spinner so it runs
 * after the layout change is queued. If the demo box is checked, a bundled raw archive is copied
 * to the download folder and extracted into the project list, which is saved before the main
 * screen starts. NoHistory keeps this screen out of the back stack.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Widget = Android.Widget;
using Xamarin;
using Android.Content;
using Android.Preferences;
using Android.Views;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Droid;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;
using Nordator.Framework.Common;
using System.Threading.Tasks;
using System.IO;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	[Activity (Label = "SetupActivity", NoHistory = true, Theme = "@style/Theme.Setup")]

	public class SetupActivity : BaseActivity

	{
		Widget.Button OkButton;
		Widget.TextView WelcomeText;
		Widget.TextView DefaultUnitText;
		Widget.RadioButton RadioMetric;
		Widget.RadioButton RadioImperial;
		Widget.CheckBox CheckBoxCreateDemo;
		Widget.CheckBox CheckBoxSendFeedback;
		Widget.ProgressBar progressBar;

		/// <summary>
		/// Copies the raw demo archive to "0.zip" in the download folder under the install path,
		/// replacing any earlier file. It then extracts the archive into the shared project list,
		/// sets up the demo project and saves the list. The method contains no await, so it runs
		/// synchronously on the calling thread and either returns true or throws.
		/// </summary>
		async Task<bool> CreateDemoProject() 
		{
			Shared.UpdateService updateService = new Shared.UpdateService ();

			Stream stream = Resources.OpenRawResource(Resource.Raw.demoproject);

			string filename = System.IO.Path.Combine (
				SettingsProvider.Instance.InstPath,
				PathProvider.GetDownloadFolder (), "0.zip");

			// Both streams are closed before extraction, so the zip file is fully written when it
			// is read.
			using (stream)
			using (var fileStream = System.IO.File.Create(filename)) {
				stream.CopyTo (fileStream);
			}
			updateService.ExtractDemoProject (ProjectsProvider.Instance.projects, filename);
			ProjectsProvider.Instance.SetupDemoProject ();
			ProjectsProvider.Instance.projects.Save ();
			return true;
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView (Resource.Layout.Setup);
			OkButton = FindViewById<Widget.Button> (Resource.Id.OkButton);
			WelcomeText = FindViewById<Widget.TextView> (Resource.Id.WelcomeText);
			DefaultUnitText = FindViewById<Widget.TextView> (Resource.Id.defaultUnitText);
			RadioMetric = FindViewById<Widget.RadioButton> (Resource.Id.radioMetric);
			RadioImperial = FindViewById<Widget.RadioButton> (Resource.Id.radioImperial);
			CheckBoxCreateDemo = FindViewById<Widget.CheckBox> (Resource.Id.checkBoxCreateDemo);
			CheckBoxSendFeedback = FindViewById<Widget.CheckBox> (Resource.Id.checkBoxSendFeedback);

			// The two radio buttons are kept mutually exclusive by hand: checking one unchecks the
			// other. If neither is checked, the MeasureUnit setting is left unchanged below.
			RadioMetric.CheckedChange += (object sender, Widget.CompoundButton.CheckedChangeEventArgs e) => {
				if (e.IsChecked) {
					RadioImperial.Checked = false;
				}
			};

			RadioImperial.CheckedChange += (object sender, Widget.CompoundButton.CheckedChangeEventArgs e) => {
				if (e.IsChecked) {
					RadioMetric.Checked = false;
				}
			};

			OkButton.Click +=  (object sender, EventArgs e) => {
				OkButton.Visibility = ViewStates.Gone;
				Widget.ProgressBar progressBar = new Widget.ProgressBar(this,null,Android.Resource.Attribute.ProgressBarStyle);
				Widget.LinearLayout LayoutRoot = (Widget.LinearLayout) FindViewById (Resource.Id.layoutSetup);
				LayoutRoot.AddView(progressBar);
				progressBar.Post(() => {
					var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(this);

					if (CheckBoxSendFeedback.Checked) {
						SettingsProvider.Instance.SendFeedback = true;

						if (!Insights.IsInitialized) {

							Insights.Initialize ("YOUR_INSIGHTS_API_KEY", this);

							Insights.Identify (TicketID.GetTicketID (), "name", TicketID.GetTicketID ());
						}
					} else {
						SettingsProvider.Instance.SendFeedback = false;
					}

					if (RadioMetric.Checked) {
						SettingsProvider.Instance.MeasureUnit = "metric";
					}
					if (RadioImperial.Checked) {
						SettingsProvider.Instance.MeasureUnit = "inch";
					}

					// create demo-project and open project-list
					if (CheckBoxCreateDemo.Checked) {
						// CreateDemoProject runs off the UI thread; MainActivity starts once it has
						// finished, after a toast if it failed.
						Task.Run(() => 
						{ 
							return CreateDemoProject();
						}).ContinueWith(x => { 
							// x.Exception is an AggregateException, so the toast shows the message
							// of its first inner exception.
							if (x.IsFaulted)
								RunOnUiThread(() => Toast.MakeText(this, x.Exception.InnerException.Message, ToastLength.Long).Show());
							StartActivity(typeof(MainActivity));
						});

					} else {
						StartActivity (typeof(MainActivity));
					}

				});

			};
		}
	}
}
