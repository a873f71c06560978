/*
 * Shows the dimension editor for one element instance inside a tab. An ElementDimensionLayout is
 * built in a frame from the position's image and from the coordinates whose view side matches. On
 * every change, the full width and height are written into the shared header text view, the
 * project is marked changed and the host's position list is refreshed. The options menu offers an
 * info dialog and a reset to default values.
 */
using System.Linq;
using System.IO;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Nordator.Framework.Translation;
using Widget = Android.Widget;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
	/// <summary>
	/// Static holder for the header text view that RefreshPositionDimensions writes to. It must
	/// already be set when a dimension change fires.
	/// </summary>
	public static class ViewProvider
	{
		public static Widget.TextView textHeaderDimensions { get; set; }
	}

	public class TEDFragment : TabFragment
	{
		/// <summary>
		/// Read once when the fragment object is constructed, so a unit change made later is not
		/// seen by this instance.
		/// </summary>
		bool _isInch = SettingsProvider.Instance.MeasureUnit == "inch";
		static Widget.FrameLayout framePositionDim;

		ElementDimensionLayout layout;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
			var view = inflater.Inflate (Resource.Layout.TEDFragment, container, false);

			framePositionDim = view.FindViewById<Widget.FrameLayout> (Resource.Id.framePositionDim);

			return view;
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);

			var dc = _position.DimensionCoordinates.Where (x => x.InsideView == _position.InsideView).ToList ();

			// Post defers building the layout to a later turn of the UI message queue instead of
			// running it inside OnActivityCreated.
			framePositionDim.Post (() => {
				layout = new ElementDimensionLayout (Activity, new ElementDimensionLayout.Props () {

					parent = framePositionDim,
					filename = _position.GetImageFile (SettingsProvider.Instance.DisplayProfileColours),
					dimCoords = dc,
					instance = _instance,
					isInch = _isInch,
					mas = (float) SettingsProvider.Instance.DimensionChangeThreshold * 0.01f
					});
			
				framePositionDim.AddView (layout);
				layout.ElementDimensionChanged += () => {
					RefreshPositionDimensions ();
					_project.HasChanges = true;
				};
			});
		}

		private void RefreshPositionDimensions () {
			// Width is the full dimension with Orientation 1 and height the one with Orientation
			// 2, both for this instance and its current view side. The first match of each is
			// taken as its raw string value.
			var pdvBreite = _instance.PositionDimensions.Where (x => x.InstanceID == _instance.ID &&
			                x.Full &&
			                x.InsideView == _instance.InsideView &&
			                x.Orientation == 1).ToList () [0].Value;

			var pdvHoehe = _instance.PositionDimensions.Where (x => x.InstanceID == _instance.ID &&
			               x.Full &&
			               x.InsideView == _instance.InsideView &&
			               x.Orientation == 2).ToList () [0].Value;
			
			ViewProvider.textHeaderDimensions.Text = GlobalTranslation.Instance.Tx ("Maße", 500, 507) + ": ";

			if (SettingsProvider.Instance.MeasureUnit == "inch") {
				// In inch mode the stored strings are parsed as millimetres and converted;
				// otherwise they are shown exactly as stored.
				ViewProvider.textHeaderDimensions.Text += Inch.MmToInch (API.Globalization.floatParse (pdvBreite)).ToString () 
				+ " x " + Inch.MmToInch (API.Globalization.floatParse (pdvHoehe)).ToString ();
			} else {
				ViewProvider.textHeaderDimensions.Text += pdvBreite + " x " + pdvHoehe;
			}

			(_activity as MainActivity).RefreshPositionsList ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			framePositionDim = null;
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.ElementDimensions, menu);

			base.OnCreateOptionsMenu (menu, inflater);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			case Resource.Id.menu_info:
				{
					var info = new ArticlesInfoFragment ();
					info.ShowsDialog = true;
					info.Show (FragmentManager, "Info");
				}
				break;
			case Resource.Id.menu_delete:
				{
					AlertDialog alert = new AlertDialog.Builder (Activity)
					.SetTitle (GlobalTranslation.Instance.Tx ("Bestätigung", 500, 508))
						.SetMessage (GlobalTranslation.Instance.Tx ("Soll das Element wirklich gelöscht werden?", 500, 509))
						.SetNegativeButton (GlobalTranslation.Instance.Tx ("Nein", 500, 510), delegate {
					return;

					})
						.SetPositiveButton (GlobalTranslation.Instance.Tx ("Ja", 500, 511), delegate {
						_project.HasChanges = true;
						// Each dimension reverts to its default value and takes its
						// auto-calculated flag from the coordinate with the matching ID. The list
						// is then saved, and the arrows and header are redrawn.
						foreach (PositionDimension pdItem in _instance.PositionDimensions) {
							pdItem.Value = pdItem.DefaultValue;
							pdItem.IsAutoCalced = _position.DimensionCoordinates.ToList().Where (x => x.ID == pdItem.CoordinateID).FirstOrDefault ().IsAutomaticFilled;
						}

						_instance.PositionDimensions.Save ();
						layout.refreshArrows ();
						RefreshPositionDimensions ();

					})
						.Create ();
					alert.Show ();
				}
				break;
			}

			return base.OnOptionsItemSelected (item);
		}
	}
}
