/*
 * Dialog that lists one thumbnail per wall-section entry in a weighted row. Tapping a thumbnail
 * stores its 1-based position and the door flag on the WallSection, asks the section logic of the
 * "TabSiteDimensionsFragment" fragment to apply it, and closes. Without a WallSection it shows
 * nothing.
 */
using System;

using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Translation;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class SelectSectionDialogFragment : DialogFragment
    {
        /// <summary>
        /// Set only by the three-argument constructor; all three are unset after Android re-creates
        /// the fragment.
        /// </summary>
        private WallSectionDataEntries wallSectionDataEntries;
        private WallSection wallSection;
        private bool isDoor;

        /// <summary>
        /// Android re-creates fragments through the parameterless constructor (after a rotation,
        /// say); such a dialog has no section to change and closes at once.
        /// </summary>
        public SelectSectionDialogFragment()
        {
        }

        public SelectSectionDialogFragment(WallSectionDataEntries wallSectionDataEntries, WallSection wallSection, bool isDoor)
            : base()
        {
            this.wallSectionDataEntries = wallSectionDataEntries;
            this.wallSection = wallSection;
            this.isDoor = isDoor;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Not showing the dialog and dismissing avoids an empty window.
            if (wallSection == null)
            {
                ShowsDialog = false;
                Dismiss();
            }
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            if (wallSection == null)
                return null;
            var view = inflater.Inflate(Resource.Layout.SelectSectionDialog, container, false);

            var mainLayout = view.FindViewById<LinearLayout>(Resource.Id.mainLayout);

            // The sum equals the entry count and each thumbnail has weight 1, so they share the
            // row equally.
            mainLayout.WeightSum = wallSectionDataEntries.Count;
            Dialog.SetTitle(GlobalTranslation.Instance.Tx("Wandschnittauswahl", 500, 530));
            foreach (var item in wallSectionDataEntries)
            {
                var contentImage = new ImageView(Activity);
                LinearLayout.LayoutParams item1Params = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                item1Params.Weight = 1;
                contentImage.LayoutParameters = item1Params;
                // Padding is given in raw pixels, not dp.
                contentImage.SetPadding(8, 8, 8, 8);

                contentImage.SetImageResource(WallSectionsResources.GetThumbnailResource(item.Bottom.ImageName));
                mainLayout.AddView(contentImage);

                contentImage.Click += (sender, e) =>
                {
                    // IndexOf finds the first equal entry, so equal duplicates map to the same
                    // position; the stored number counts from 1.
                    wallSection.SelectedWallSection = wallSectionDataEntries.IndexOf(item) + 1;
                    wallSection.IsDoor = isDoor;

                    // Requires a fragment tagged "TabSiteDimensionsFragment" in the same
                    // FragmentManager.
                    FragmentManager.FindFragmentByTag<TSDFragment>("TabSiteDimensionsFragment").WallSectionsLayout.WallSectionsLogic.ChangeSection(wallSection);

                    Dialog.Dismiss();
                };

            }
            return view;
        }
    }
}
