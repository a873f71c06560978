using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Framework.Translation;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The projects, newest first, a page at a time (Projects.PartialLoad); choosing one makes it
	/// the current project.
	/// </summary>
	public class ProjectsListFragment : DialogFragment
	{
		const int PageSize = 10;

		LinearLayout listProjects;
		View footer;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			Dialog.SetTitle(GlobalTranslation.Instance.Tx("Projekte"));
			return inflater.Inflate(Resource.Layout.ProjectsList, container, false);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			listProjects = View.FindViewById<LinearLayout>(Resource.Id.listProjects);
			footer = Activity.LayoutInflater.Inflate(Resource.Layout.ProjectsListFooter, null);
			footer.Click += (s, e) => LoadPage(ProjectsProvider.Instance.projects.LoadedProjects);
			LoadPage(0);
		}

		/// <summary>
		/// Adds the projects from index from on; the footer loads the next page while there are more.
		/// </summary>
		void LoadPage(int from)
		{
			var projects = ProjectsProvider.Instance.projects;
			listProjects.RemoveView(footer);
			foreach (Project project in projects.PartialLoad(from, from + PageSize)) {
				var cell = Activity.LayoutInflater.Inflate(Resource.Layout.ProjectCell, null);
				cell.FindViewById<TextView>(Resource.Id.ProjectName).Text = project.Name;
				cell.Click += (s, e) => Open(project);
				listProjects.AddView(cell);
			}
			if (projects.LoadedProjects < projects.Count) {
				listProjects.AddView(footer);
			}
		}

		void Open(Project project)
		{
			ProjectsProvider.Instance.ProjID = project.ID;
			ProjectsProvider.Instance.PosID = -1;
			ProjectsProvider.Instance.InstID = -1;
			Dialog.Dismiss();
			(Activity as MainActivity).ShowCurrentProject();
		}
	}
}
