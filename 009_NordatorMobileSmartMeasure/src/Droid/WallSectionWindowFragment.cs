using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Dialog with the window wall-section types: the tapped one becomes the section's type and is
    /// applied through the site-dimensions tab (TabSiteDimensionsFragment under the tag
    /// "TabSiteDimensionsFragment").
    /// </summary>
    public class WallSectionWindowFragment : DialogFragment
    {
        private WallSection wallSection;

        public WallSectionWindowFragment(WallSection wallSection)
        {
            this.wallSection = wallSection;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.WallSectionSelectionWindow, container, false);
            AddType(view, Resource.Id.imageWindow1, Resource.Drawable.Thumbnails_Window_Win01, 1);
            AddType(view, Resource.Id.imageWindow2, Resource.Drawable.Thumbnails_Window_Win02, 2);
            AddType(view, Resource.Id.imageWindow3, Resource.Drawable.Thumbnails_Window_Win03, 3);
            return view;
        }

        private void AddType(View view, int imageId, int thumbnailId, int selectedWallSection)
        {
            var image = view.FindViewById<ImageView>(imageId);
            image.SetImageResource(thumbnailId);
            image.Click += (sender, e) =>
            {
                wallSection.IsDoor = false;
                wallSection.SelectedWallSection = selectedWallSection;
                FragmentManager.FindFragmentByTag<TabSiteDimensionsFragment>("TabSiteDimensionsFragment").ChangeSection(wallSection);
                Dismiss();
            };
        }
    }
}
