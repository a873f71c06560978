/*
 * Shows image files from one folder as thumbnails. The constructor decodes every file name in the
 * list, joined to the folder, into a 150-size bitmap and keeps the bitmaps in a second list in the
 * same order. GetView then only looks up the bitmap at its position, so no decoding happens while
 * scrolling.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Animation;
using Android.Text;
using Android.Graphics;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.SmartMeasure.API;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    using Path = System.IO.Path;

    /// <summary>
    /// Builds every thumbnail in the constructor, so memory and startup time grow with the number
    /// of images.
    /// </summary>
    class GalleryAdapter : BaseAdapter
    {
        Activity _activity;
        List<string> _imageList;
        /// <summary>
        /// Holds one bitmap per entry of _imageList, at the same index.
        /// </summary>
        List<Bitmap> _bmpList;
        string _dir;

        public GalleryAdapter(Activity activity, string dir, List<string> imageList)
        {
            _activity = activity;
            _imageList = imageList;
            _dir = dir;

            _bmpList = new List<Bitmap>();
            foreach (string file in _imageList)
            {
                // Names are joined to _dir, so "a.jpg" under folder "pics" loads "pics/a.jpg".
                Android.Net.Uri capturedFileUri = Android.Net.Uri.FromFile(new Java.IO.File(Path.Combine(_dir, file)));
                _bmpList.Add(ImageTool.getThumbnail(activity, capturedFileUri, 150));
            }
        }

        public override int Count
        {
            get
            {
                // Count comes from _imageList, not _bmpList, so names added to the shared list
                // after construction make GetView index past the bitmaps.
                return _imageList.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // The item id is only the index.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycles convertView when given; each row shows the bitmap already decoded for its
            // index.
            View view = convertView ??
                _activity.LayoutInflater.Inflate(Resource.Layout.GalleryItem, parent, false);

            // Each row layout must contain imageGalleryItem, or FindViewById returns null.
            var imageView = view.FindViewById<ImageView>(Resource.Id.imageGalleryItem);

            imageView.SetImageBitmap(_bmpList[position]);

            return view;
        }
    }
}
