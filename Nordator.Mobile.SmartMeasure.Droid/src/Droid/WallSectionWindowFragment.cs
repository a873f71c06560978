/*
 * Offers three window types with the door dialog's click handling, passing false as the door flag
 * so a tap marks the section as a window.
 */
using Android.OS;
using Android.Views;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Dialog with the window wall-section types; it works as the door dialog does.
    /// </summary>
    public class WallSectionWindowFragment : WallSectionDoorFragment
    {
        public WallSectionWindowFragment(WallSection wallSection) : base(wallSection, false)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.WallSectionSelectionWindow, container, false);
            // The numbers restart at 1, so window type 1 differs from door type 1 only by the
            // IsDoor flag.
            AddType(view, Resource.Id.imageWindow1, Resource.Drawable.Thumbnails_Window_Win01, 1);
            AddType(view, Resource.Id.imageWindow2, Resource.Drawable.Thumbnails_Window_Win02, 2);
            AddType(view, Resource.Id.imageWindow3, Resource.Drawable.Thumbnails_Window_Win03, 3);
            return view;
        }
    }
}
