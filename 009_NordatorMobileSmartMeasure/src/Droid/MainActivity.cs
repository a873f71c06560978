using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Preferences;
using Android.Util;
using Android.Widget;
using Nordator.Framework.Common;
using Nordator.Framework.Common.Device;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common.IO.Zip;
using Nordator.Framework.Translation;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using SQLite.Net.Platform.XamarinAndroid;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The launcher. Its first creation sets up what the shared code needs; a start before setup
	/// has run goes to SetupActivity, otherwise the current project is shown.
	/// </summary>
	[Activity(Label = "Smart Measure", MainLauncher = true)]
	public class MainActivity : Activity
	{
		static bool started;
		TextView projectName;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			if (!started) {
				Startup();
				started = true;
			}

			// Setup always stores the feedback choice, so without it setup has not run yet.
			if (!PreferenceManager.GetDefaultSharedPreferences(this).Contains("sendFeedback")) {
				StartActivity(typeof(SetupActivity));
				Finish();
				return;
			}

			SetContentView(Resource.Layout.Main);
			projectName = FindViewById<TextView>(Resource.Id.ProjectName);
		}

		protected override void OnResume()
		{
			base.OnResume();
			ShowCurrentProject();
		}

		/// <summary>
		/// Without a chosen project the first one of the list becomes the current one.
		/// </summary>
		void ShowCurrentProject()
		{
			var provider = ProjectsProvider.Instance;
			var project = provider.projects.FirstOrDefault(p => p.ID == provider.ProjID) ?? provider.projects.FirstOrDefault();
			if (project != null) {
				provider.ProjID = project.ID;
			}
			projectName.Text = project == null ? "" : project.Name;
		}

		void Startup()
		{
			string installPath = FilesDir.AbsolutePath;
			DependencyFactory.Instance.Register<IFileSystem>(new LocalFileSystem(installPath));
			DependencyFactory.Instance.Register<IZipUtils>(new ZipUtils());
			DependencyFactory.Instance.Register<IDevice>(new AndroidDevice(Application.Context));
			DatabaseConnection.Init(new SQLitePlatformAndroid(), Path.Combine(installPath, PathProvider.GetDatabaseFileName()));

			var settings = new AndroidSettingsProvider(this);
			SettingsProvider.Instance.Init(settings);
			SettingsCompat.Convert(this, settings);
			SettingsProvider.Instance.InstPath = installPath;
			Directory.CreateDirectory(Path.Combine(installPath, PathProvider.GetDownloadFolder()));

			GlobalTranslation.GetInstance(new AndroidLanguageSource(Resources));

			var metrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(metrics);
			DeviceInfoProvider.dispMetr = metrics;

			ProjectsProvider.Instance.wsd = XmlInterface.ExtractWallSectionData(Resources.OpenRawResource(Resource.Raw.wallSectionData));
			ProjectsProvider.Instance.wsdml = XmlInterface.ExtractWallSectionData(Resources.OpenRawResource(Resource.Raw.wallSectionData_measureLevel));
		}
	}
}
