using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    /// <summary>
    /// The pictures of the project "projectID" found in the folder "dir", one cell each. Tapping
    /// one returns its path ("imagePath") and GUID ("imageGUID") with Result.Ok.
    /// </summary>
    [Activity(Label = "Smart Measure")]
    public class GalleryActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Gallery);

            string dir = Intent.GetStringExtra("dir");
            int projectID = Intent.GetIntExtra("projectID", -1);

            // The pictures the project's instances use, each once, in the order of the list.
            List<string> images = ProjectsProvider.Instance.LoadPositionsMainList(projectID)
                .SelectMany(p => p.Instances)
                .Select(i => i.LocationPictureGUID + ".jpg")
                .Distinct()
                .Where(f => File.Exists(Path.Combine(dir, f)))
                .ToList();

            GridView grid = FindViewById<GridView>(Resource.Id.gridGallery);
            grid.Adapter = new GalleryAdapter(this, dir, images);
            grid.ItemClick += (sender, e) =>
            {
                Intent data = new Intent();
                data.PutExtra("imagePath", Path.Combine(dir, images[e.Position]));
                data.PutExtra("imageGUID", Path.GetFileNameWithoutExtension(images[e.Position]));
                SetResult(Result.Ok, data);
                Finish();
            };
        }
    }
}
