/*
 * Sets up the process's shared services once, then either sends a first-time user to SetupActivity
 * or shows the current project. The layout has three parts: the project name, which opens the
 * project list; the positions list; and four action-bar tabs whose fragment shows the selected
 * instance. The selection lives in ProjectsProvider (ProjID, PosID, InstID). ShowCurrentProject
 * settles the project and then rebuilds the list, the header and the tab. ShowSelectedInstance and
 * ShowTab swap the header and tab fragments within one transaction. The menu's Update and Upload
 * do their work off the UI thread and report back through RunOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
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
using Nordator.Mobile.SmartMeasure.Shared;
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
		/// <summary>
		/// A tab's Position indexes the four parallel arrays below, so these constants, the array
		/// order and the order tabs are added must stay aligned.
		/// </summary>
		const int InstallationPlaceTab = 0, SiteDimensionsTab = 1, ElementDimensionsTab = 2, AdditionalItemsTab = 3;
		static readonly string[] tabTags = { "TabInstallationPlaceFragment", "TabSiteDimensionsFragment", "TabElementDimensionsFragment", "TabAdditionalFragment" };
		static readonly string[] tabTexts = { "Einbauort", "Baumaße", "Elementmaße", "Zusätzliches" };
		static readonly int[] tabIcons = { Resource.Drawable.b_einbauort, Resource.Drawable.b_aufmass, Resource.Drawable.b_elementmass, Resource.Drawable.b_extra };
		static readonly InsightsLogger.Controller[] tabControllers = { InsightsLogger.Controller.MeasurementImageView, InsightsLogger.Controller.BockView, InsightsLogger.Controller.ElementView, InsightsLogger.Controller.AdditionalView };

		/// <summary>
		/// Static, so the flag outlives recreated activities and Startup runs once per process.
		/// </summary>
		static bool started;
		TextView projectName;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// The flag is set only after Startup returns, so a Startup that throws is retried on
			// the next creation.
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
			// The background check for new projects needs the user's ticket.
			if (!string.IsNullOrEmpty(TicketID.GetTicketID())) {
				StartService(new Intent(this, typeof(SmartMeasureAndroidService)));
			}
			projectName.Click += (s, e) => new ProjectsListFragment().Show(FragmentManager, "ProjectsListFragment");
			FragmentManager.BeginTransaction().Add(Resource.Id.container_property_list, new PositionsListFragment()).Commit();

			ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
			// Adding the first tab makes it the selected one, so its TabSelected handler can
			// already run inside this loop.
			for (int i = 0; i < tabTags.Length; i++) {
				var tab = ActionBar.NewTab().SetText(GlobalTranslation.Instance.Tx(tabTexts[i])).SetIcon(tabIcons[i]);
				tab.TabSelected += (s, e) => {
					InsightsLogger.GetInsightsLogger().EnterViewController(tabControllers[((ActionBar.Tab)s).Position]);
					// The transaction passed to a tab handler belongs to the tab framework, which
					// commits it, so ShowTab only adds to it.
					ShowTab(((ActionBar.Tab)s).Position, e.FragmentTransaction);
				};
				ActionBar.AddTab(tab);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			ShowCurrentProject();
		}

		/// <summary>
		/// Without a chosen project the first one of the list (the newest) becomes the current one.
		/// </summary>
		public void ShowCurrentProject()
		{
			var provider = ProjectsProvider.Instance;
			// A ProjID that matches no project, for example one that was deleted, falls back to
			// the first project. An empty list leaves project null and the name blank.
			var project = provider.projects.FirstOrDefault(p => p.ID == provider.ProjID) ?? provider.projects.FirstOrDefault();
			if (project != null) {
				provider.ProjID = project.ID;
			}
			projectName.Text = project == null ? "" : project.Name;
			RefreshPositionsList();
			ShowSelectedInstance();
		}

		public void RefreshPositionsList()
		{
			var list = FragmentManager.FindFragmentById<PositionsListFragment>(Resource.Id.container_property_list);
			// A fragment whose view does not exist yet is skipped, since it refreshes itself once
			// its activity is created.
			if (list != null && list.View != null) {
				list.Refresh();
			}
		}

		/// <summary>
		/// The header and the selected tab show ProjectsProvider's instance, or nothing without one.
		/// </summary>
		public void ShowSelectedInstance()
		{
			// The header and the tab fragment change in one transaction, so they never show
			// different instances.
			FragmentTransaction ft = FragmentManager.BeginTransaction();
			var header = FragmentManager.FindFragmentById(Resource.Id.headerFragment);
			if (header != null) {
				ft.Remove(header);
			}
			// An InstID of -1 means no instance is selected. Then no header is added, and ShowTab
			// adds no tab fragment.
			if (ProjectsProvider.Instance.InstID != -1) {
				var details = new DetailsFragment();
				// A swipe in the header changes the instance, and ShowSelectedTab rebuilds the tab
				// for it.
				details.changePage += ShowSelectedTab;
				ft.Add(Resource.Id.headerFragment, details);
			}
			ShowTab(ActionBar.SelectedNavigationIndex, ft);
			ft.Commit();
		}

		/// <summary>
		/// After the header moved to another instance (a swipe), the selected tab shows that one.
		/// </summary>
		void ShowSelectedTab()
		{
			FragmentTransaction ft = FragmentManager.BeginTransaction();
			ShowTab(ActionBar.SelectedNavigationIndex, ft);
			ft.Commit();
		}

		void ShowTab(int tab, FragmentTransaction ft)
		{
			var shown = FragmentManager.FindFragmentById(Resource.Id.frameMain);
			if (shown != null) {
				ft.Remove(shown);
			}
			// Any index outside 0–3, including -1 when no tab is selected, gets null from
			// TabFragment. That keeps tabTags from being read out of range.
			var fragment = ProjectsProvider.Instance.InstID == -1 ? null : TabFragment(tab);
			if (fragment != null) {
				ft.Add(Resource.Id.frameMain, fragment, tabTags[tab]);
			}
		}

		/// <summary>
		/// The fragment a tab shows for the selected instance, added under the tab's tag (tabTags);
		/// null leaves the tab empty.
		/// </summary>
		Fragment TabFragment(int tab)
		{
			switch (tab) {
			case InstallationPlaceTab:
				return new TabInstallationPlaceFragment();
			case SiteDimensionsTab:
				return new TSDFragment();
			case ElementDimensionsTab:
				return new TEDFragment();
			case AdditionalItemsTab:
				return new TabAdditionalFragment();
			default:
				return null;
			}
		}

		public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.Main, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.action_update:
				Update();
				return true;
			case Resource.Id.action_upload:
				Upload();
				return true;
			case Resource.Id.action_measure_device:
				StartActivity(typeof(DeviceScannerActivity));
				return true;
			case Resource.Id.buttonSettings:
				StartActivity(typeof(SettingsActivity));
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Fetches new projects and updates from the web service (off the UI thread) into the
		/// project list; the outcome is reported through InsightsLogger and a toast.
		/// </summary>
		void Update()
		{
			var provider = ProjectsProvider.Instance;
			var begin = DateTime.Now;
			var downloaded = new List<Project>();
			var update = new UpdateService(TicketID.GetTicketID(), SettingsProvider.Instance.ServiceURL);
			update.SetProjects(provider.projects);
			// Added and updated projects are both counted. The toast and the report use the number
			// of projects that arrived from the service.
			update.ProjectAdded += downloaded.Add;
			update.ProjectUpdated += downloaded.Add;
			// For example, two downloaded projects with 3 and 2 positions report 5 positions. The
			// instance figure is summed the same way across those positions.
			Action<bool, string> report = (successful, error) => InsightsLogger.GetInsightsLogger().ProjectUpdated((DateTime.Now - begin).TotalSeconds,
				downloaded.Sum(p => p.Positions.Sum(pos => pos.Instances.Count)), downloaded.Sum(p => p.Positions.Count), provider.projects.Count, downloaded.Count, successful, error);
			// StartUpdate runs on a thread-pool thread, so the UI work is moved back to the UI
			// thread.
			update.UpdateFinished += imported => RunOnUiThread(() => {
				report(true, "");
				ShowCurrentProject();
				Toast.MakeText(this, imported ? downloaded.Count + " project(s) updated" : "No updates", ToastLength.Short).Show();
			});
			update.UpdateFailed += (title, message) => RunOnUiThread(() => {
				report(false, message);
				Toast.MakeText(this, title + " " + message, ToastLength.Long).Show();
			});
			Task.Run(() => update.StartUpdate());
		}

		/// <summary>
		/// Exports the current project into the upload folder (on the exporter's thread), then
		/// uploads it; the outcome is reported through InsightsLogger and a toast.
		/// </summary>
		void Upload()
		{
			// Unlike ShowCurrentProject there is no fallback: without a matching ProjID nothing is
			// uploaded.
			var project = ProjectsProvider.Instance.projects.FirstOrDefault(p => p.ID == ProjectsProvider.Instance.ProjID);
			if (project == null) {
				return;
			}
			var begin = DateTime.Now;
			var upload = new UploadService(SettingsProvider.Instance.ServiceURL, TicketID.GetTicketID());
			// The picture figure adds instances that have a picture to picture comments. For
			// example, 3 pictured instances and 2 picture comments give 5.
			Action<Project, bool, string> report = (p, successful, error) => {
				var instances = p.Positions.SelectMany(pos => pos.Instances).ToList();
				InsightsLogger.GetInsightsLogger().ProjectUploaded(p.GUID, (DateTime.Now - begin).TotalSeconds, instances.Count,
					instances.Count(i => i.HasPicture) + instances.Sum(i => i.Comments.Count(c => c.CommentType == Comments.CommentType.Picture)), successful, error);
			};
			// The event handlers are attached before the export starts, so no outcome is raised
			// before they are in place.
			upload.ProjectUploaded += p => RunOnUiThread(() => {
				ProjectsProvider.Instance.projects.SaveOneProjectMainList(p.ID);
				report(p, true, "none");
				Toast.MakeText(this, p.Name + " uploaded", ToastLength.Short).Show();
			});
			upload.ProjectUploadFailed += (p, e) => RunOnUiThread(() => {
				report(p, false, e.Message);
				Toast.MakeText(this, p.Name + ": " + e.Message, ToastLength.Long).Show();
			});
			var exporter = new Exporter();
			exporter.ExportFailed += upload.UploadComplete;
			// This runs on the exporter's thread. An exception thrown while starting the upload is
			// therefore shown through RunOnUiThread.
			exporter.ProjectZipped += p => {
				try {
					upload.UploadProjectAsync(p);
				} catch (Exception e) {
					RunOnUiThread(() => Toast.MakeText(this, e.Message, ToastLength.Long).Show());
				}
			};
			// The positions are loaded before exporting, because the export and the report's
			// instance counts read them.
			project.Positions.Load();
			exporter.ExportData(project);
		}

		void Startup()
		{
			string installPath = FilesDir.AbsolutePath;
			// These registrations and the database come first, since the settings and providers
			// set up below can depend on them.
			DependencyFactory.Instance.Register<IFileSystem>(new LocalFileSystem(installPath));
			DependencyFactory.Instance.Register<IZipUtils>(new ZipUtils());
			DependencyFactory.Instance.Register<IDevice>(new AndroidDevice(Application.Context));
			DatabaseConnection.Init(new SQLitePlatformAndroid(), Path.Combine(installPath, PathProvider.GetDatabaseFileName()));

			var settings = new AndroidSettingsProvider(this);
			// SettingsProvider must be initialised before SettingsCompat.Convert and before
			// InstPath is set.
			SettingsProvider.Instance.Init(settings);
			SettingsCompat.Convert(this, settings);
			SettingsProvider.Instance.InstPath = installPath;
			// CreateDirectory also succeeds when the folder already exists, so repeated starts are
			// harmless.
			Directory.CreateDirectory(Path.Combine(installPath, PathProvider.GetDownloadFolder()));

			// This creates the translation instance that the tab loop in OnCreate uses through Tx,
			// so it must run before the tabs are built.
			GlobalTranslation.GetInstance(new AndroidLanguageSource(Resources));

			var metrics = new DisplayMetrics();
			WindowManager.DefaultDisplay.GetMetrics(metrics);
			DeviceInfoProvider.dispMetr = metrics;
			DeviceInfoProvider.isTablet = DeviceInfoProvider.checkIsTablet(this);

			// Both wall-section tables are parsed once per process from raw resources and kept on
			// ProjectsProvider.
			ProjectsProvider.Instance.wsd = XmlInterface.ExtractWallSectionData(Resources.OpenRawResource(Resource.Raw.wallSectionData));
			ProjectsProvider.Instance.wsdml = XmlInterface.ExtractWallSectionData(Resources.OpenRawResource(Resource.Raw.wallSectionData_measureLevel));
		}
	}
}
