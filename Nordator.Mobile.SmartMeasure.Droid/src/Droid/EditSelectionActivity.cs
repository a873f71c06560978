/*
 * Lets the user redraw a rectangle on a stored picture, keeping the rectangle in picture pixels
 * while the view works in shown pixels. OnCreate loads a display-width thumbnail, derives ratio
 * from it and places the incoming rectangle. Each touch event rebuilds the rectangle from the Down
 * point and the current finger through SetSelection, which stores it and lays out the overlay; the
 * save item returns what was stored last.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// Shows the picture ArgKeys.ARG_IMAGE names with the rectangle ARG_X, ARG_Y, ARG_WIDTH,
    /// ARG_HEIGHT (picture pixels) on it. Dragging a finger over the picture marks a new rectangle;
    /// the menu's save item returns it under the same keys with Result.Ok, Back returns nothing.
    /// </summary>
    [Activity(Label = "Smart Measure")]
    public class EditSelectionActivity : Activity
    {
        RelativeLayout layoutEditSelection;
        RectangleSelectionView selection;
        // Shown pixels per picture pixel.
        float ratio;
        float startX, startY;
        /// <summary>
        /// The rectangle last set by SetSelection, in picture pixels; an untouched selection is
        /// returned on save as it came in.
        /// </summary>
        float left, top, width, height;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.EditSelection);

            layoutEditSelection = FindViewById<RelativeLayout>(Resource.Id.layoutEditSelection);
            ImageView image = FindViewById<ImageView>(Resource.Id.imageEditSelection);

            // The picture is stored under its GUID, as TabInstallationPlaceFragment looks it up.
            string path = Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetPicturesFolder(), Intent.GetStringExtra(ArgKeys.ARG_IMAGE));
            if (!File.Exists(path))
            {
                // When no file exists at the bare GUID path, the path with .jpg appended is used.
                path = path + ".jpg";
            }
            Android.Net.Uri uri = Android.Net.Uri.FromFile(new Java.IO.File(path));
            var bitmap = ImageTool.getThumbnail(this, uri, DeviceInfoProvider.dispMetr.WidthPixels);
            image.SetImageBitmap(bitmap);
            // Example: a 1080-pixel-wide thumbnail of a picture that getImageRectF reports as 4000
            // wide gives ratio 0.27, so picture x 1000 is shown at 270.
            ratio = bitmap.Width / ImageTool.getImageRectF(this, uri, 1f).Width();

            selection = new RectangleSelectionView(this);
            selection.EditMode = true;
            // Added with zero size; SetSelection right after gives it its real size, or hides it
            // when the extras are missing, since they default to 0.
            layoutEditSelection.AddView(selection, new RelativeLayout.LayoutParams(0, 0));
            SetSelection(Intent.GetFloatExtra(ArgKeys.ARG_X, 0), Intent.GetFloatExtra(ArgKeys.ARG_Y, 0),
                Intent.GetFloatExtra(ArgKeys.ARG_WIDTH, 0), Intent.GetFloatExtra(ArgKeys.ARG_HEIGHT, 0));

            image.Touch += (sender, e) =>
            {
                // Finger positions are kept inside the picture.
                float x = Math.Max(0, Math.Min(e.Event.GetX(), bitmap.Width)) / ratio;
                float y = Math.Max(0, Math.Min(e.Event.GetY(), bitmap.Height)) / ratio;
                if (e.Event.ActionMasked == MotionEventActions.Down)
                {
                    startX = x;
                    startY = y;
                }
                // Min and Abs allow dragging in any direction: start (200, 300) and finger at
                // (100, 350) give x 100, y 300, width 100, height 50. On Down both sizes are 0, so
                // the overlay hides until the finger moves.
                SetSelection(Math.Min(startX, x), Math.Min(startY, y), Math.Abs(x - startX), Math.Abs(y - startY));
            };
        }

        /// <summary>
        /// Places the rectangle (picture pixels) over the picture.
        /// </summary>
        void SetSelection(float x, float y, float w, float h)
        {
            left = x;
            top = y;
            width = w;
            height = h;
            // Convert.ToInt32 rounds half to even while the margins truncate, so 3.5 shown pixels
            // give a width of 4 but a margin of 3.
            var lp = new RelativeLayout.LayoutParams(Convert.ToInt32(w * ratio), Convert.ToInt32(h * ratio));
            lp.LeftMargin = (int)(x * ratio);
            lp.TopMargin = (int)(y * ratio);
            selection.LayoutParameters = lp;
            selection.Visibility = w > 0 && h > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.EditSelection, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_Save)
            {
                Intent data = new Intent();
                data.PutExtra(ArgKeys.ARG_X, left);
                data.PutExtra(ArgKeys.ARG_Y, top);
                data.PutExtra(ArgKeys.ARG_WIDTH, width);
                data.PutExtra(ArgKeys.ARG_HEIGHT, height);
                SetResult(Result.Ok, data);
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
