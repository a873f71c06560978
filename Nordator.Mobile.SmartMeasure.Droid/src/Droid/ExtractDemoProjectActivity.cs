/*
 * Shows a centred spinner while a background task copies a bundled demo project archive from a raw
 * resource into a zip file in the download folder, extracts it into the project list, sets it up
 * as the demo project and saves the list; MainActivity opens afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Shared;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	[Activity(Label = "SetupActivity", Theme = "@style/Theme.Setup", NoHistory=true)]
	public class ExtractDemoProjectActivity : BaseActivity
	{

		/// <summary>
		/// File.Create overwrites any earlier 0.zip, and the extract step then reads the archive
		/// from that path.
		/// </summary>
		private void CreateDemoProject() {
			UpdateService service = new UpdateService();
		
			/* create temporary zip file from resource */
			Stream stream = Resources.OpenRawResource(Resource.Raw.Dachschraege);
			string tempZip = Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetDownloadFolder(), "0.zip");

			using (stream)
			using (FileStream outfs = System.IO.File.Create (tempZip)) {
				stream.CopyTo (outfs);
			}

			service.ExtractDemoProject(ProjectsProvider.Instance.projects, tempZip);

			// Setup and Save run only after extraction returns, so an exception anywhere earlier
			// faults the task and the project list is not saved.
			ProjectsProvider.Instance.SetupDemoProject();
			ProjectsProvider.Instance.projects.Save();

		}

		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			var maskLayout = new LinearLayout(this);
			maskLayout.SetGravity(GravityFlags.Center);

			var spinner = new ProgressBar(this);
			spinner.Indeterminate = true;
			spinner.LayoutParameters = new LinearLayout.LayoutParams(dp(96), dp(96));

			maskLayout.AddView(spinner);
			SetContentView(maskLayout);

			// ContinueWith runs whether or not extraction failed (then after a toast), so
			// MainActivity always starts; NoHistory removes this screen from the back stack.
			Task.Run(() => {
				CreateDemoProject();
			}).ContinueWith((x) => {
				if (x.IsFaulted)
					RunOnUiThread(() => Toast.MakeText(this, x.Exception.InnerException.Message, ToastLength.Long).Show());
				StartActivity(typeof(MainActivity));
			});
			
		}
	}
}
