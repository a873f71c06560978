using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// The current project's positions with their instances (PositionsListAdapter). Tapping an
	/// instance selects it; a long press opens the position's or the instance's options, whose
	/// result comes back here and rebuilds the list.
	/// </summary>
	public class PositionsListFragment : Fragment
	{
		const int OptionsRequest = 1;

		ExpandableListView positionsList;
		PositionsListAdapter adapter;
		Positions positions;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.PositionsList, container, false);
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			positionsList = View.FindViewById<ExpandableListView>(Resource.Id.expListPositions);
			positionsList.ChildClick += (s, e) => Select(positions[e.GroupPosition], positions[e.GroupPosition].Instances[e.ChildPosition]);
			positionsList.ItemLongClick += (s, e) => ShowOptions(positionsList.GetExpandableListPosition(e.Position));
			Refresh();
		}

		/// <summary>
		/// Builds the list again from the current project, every position expanded, the selected
		/// instance highlighted and scrolled to ProjectsProvider's index and top.
		/// </summary>
		public void Refresh()
		{
			var provider = ProjectsProvider.Instance;
			if (!provider.projects.Any(x => x.ID == provider.ProjID)) {
				positionsList.SetAdapter(null);
				return;
			}
			positions = provider.LoadPositionsMainList(provider.ProjID);
			adapter = new PositionsListAdapter(Activity, positions, provider.PosID, provider.InstID);
			positionsList.SetAdapter(adapter);
			for (int i = 0; i < adapter.GroupCount; i++) {
				positionsList.ExpandGroup(i);
			}
			positionsList.SetSelectionFromTop(provider.index, provider.top);
		}

		void Select(Position position, Instance instance)
		{
			ProjectsProvider.Instance.PosID = position.ID;
			ProjectsProvider.Instance.InstID = instance.ID;
			adapter.Select(position.ID, instance.ID);
			(Activity as MainActivity).ShowSelectedInstance();
		}

		void ShowOptions(long packedPosition)
		{
			var position = positions[ExpandableListView.GetPackedPositionGroup(packedPosition)];
			DialogFragment options;
			if (ExpandableListView.GetPackedPositionType(packedPosition) == PackedPositionType.Child) {
				options = new InstanceOptionsFragment(position, position.Instances[ExpandableListView.GetPackedPositionChild(packedPosition)]);
			} else {
				var project = ProjectsProvider.Instance.projects.First(x => x.ID == ProjectsProvider.Instance.ProjID);
				options = new PositionOptionsFragment(position, project);
			}
			options.SetTargetFragment(this, OptionsRequest);
			options.Show(FragmentManager, "Options");
		}

		/// <summary>
		/// A position or instance was copied, added, deleted or restored: the project's positions
		/// with their instances are stored. A selection whose position or instance is gone is cleared.
		/// </summary>
		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			positions.Save();
			var provider = ProjectsProvider.Instance;
			if (provider.InstID != -1 && !positions.Any(p => p.ID == provider.PosID && p.Instances.Any(i => i.ID == provider.InstID))) {
				provider.PosID = -1;
				provider.InstID = -1;
				(Activity as MainActivity).ShowSelectedInstance();
			}
			Refresh();
		}
	}
}
