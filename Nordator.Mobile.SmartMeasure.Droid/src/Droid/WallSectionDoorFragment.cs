/*
 * The tapped type is written straight into the WallSection object passed to the constructor, and
 * that same object is handed to the site-dimensions tab before the dialog closes. Subclasses use
 * AddType as the shared click wiring and set their own door flag through the protected
 * constructor.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Dialog with the door wall-section types: the tapped one becomes the section's type and is
    /// applied through the site-dimensions tab (TabSiteDimensionsFragment under the tag
    /// "TabSiteDimensionsFragment").
    /// </summary>
    public class WallSectionDoorFragment : DialogFragment
    {
        private WallSection wallSection;
        private bool isDoor;

        public WallSectionDoorFragment(WallSection wallSection) : this(wallSection, true)
        {
        }

        /// <summary>
        /// isDoor is captured by every click handler AddType wires; the window dialog passes false
        /// here, so the same handler marks the section as a window.
        /// </summary>
        protected WallSectionDoorFragment(WallSection wallSection, bool isDoor)
        {
            this.wallSection = wallSection;
            this.isDoor = isDoor;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.WallSectionSelectionDoor, container, false);
            AddType(view, Resource.Id.imageDoor1, Resource.Drawable.Thumbnails_Door_Door01, 1);
            AddType(view, Resource.Id.imageDoor2, Resource.Drawable.Thumbnails_Door_Door02, 2);
            return view;
        }

        /// <summary>
        /// selectedWallSection is the type number stored on a tap, e.g. 2 for the second door
        /// thumbnail; imageId must name an ImageView in the inflated layout.
        /// </summary>
        protected void AddType(View view, int imageId, int thumbnailId, int selectedWallSection)
        {
            var image = view.FindViewById<ImageView>(imageId);
            image.SetImageResource(thumbnailId);
            image.Click += (sender, e) =>
            {
                wallSection.IsDoor = isDoor;
                wallSection.SelectedWallSection = selectedWallSection;
                FragmentManager.FindFragmentByTag<TabSiteDimensionsFragment>("TabSiteDimensionsFragment").ChangeSection(wallSection);
                Dismiss();
            };
        }
    }
}
