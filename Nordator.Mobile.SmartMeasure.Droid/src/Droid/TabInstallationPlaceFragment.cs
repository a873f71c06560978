/*
 * Shows the photo of the place where the selected instance is installed and lets the user take,
 * pick, reuse or remove it, and mark the instance's spot on it with a rectangle. OnCreate resolves
 * the project, position and instance from the IDs held in ProjectsProvider. OnActivityCreated
 * loads the photo through ReloadImage and, once layout has run, RefreshSelectors draws a scaled
 * rectangle for every instance in the project that uses the same photo. Menu actions and taps
 * start other activities, and OnActivityResult stores what they return before redrawing.
 * ReloadImage must run before RefreshSelectors, because the scale factor divides by the picture
 * width it sets.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System.Collections.Generic;
using System.IO;
using Android.Net;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.Components.Droid;
using Nordator.Mobile.Components;
using Android.Provider;
using Java.IO;
using File = System.IO.File;
using Uri = Android.Net.Uri;
using Nordator.Framework.Translation;
using Xamarin;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    using Color = Android.Graphics.Color;

    public class TabInstallationPlaceFragment : global::Android.App.Fragment
    {
        /// <summary>
        /// Being static, _file set when the camera is started can still be read in
        /// OnActivityResult, which falls back to it when the result carries no image URI.
        /// </summary>
        public static class CameraApp
        {
            public static Java.IO.File _file;
            public static Java.IO.File _dir;
            public static Bitmap bitmap;
        }

        /// <summary>
        /// The camera and the content chooser share request code 1; OnActivityResult tells them
        /// apart by the returned intent.
        /// </summary>
        const int reqCodeCameraGalery = 1;
        const int reqCodeProjectGalery = 2;
        const int reqCodeSelectionEditor = 10;

        Project _project;
        Position _position;
        Instance _instance;
        /// <summary>
        /// View width divided by picture width, multiplied onto picture coordinates: a 1080 px wide
        /// view showing a 4320 px wide photo gives 0.25.
        /// </summary>
        float ratio = 1;
        ImageView img;
        /// <summary>
        /// Set by ReloadImage in picture pixels. It stays 0 without a photo, but then no rectangle
        /// is drawn, because only instances with a non-empty picture id match.
        /// </summary>
        float imageWidth = 0;
        float imageViewWidth = 0;

        /// <summary>
        /// Reset in OnDestroyView so that a recreated view builds its rectangles again.
        /// </summary>
        bool isSelectorsCreated = false;

        public TabInstallationPlaceFragment()
        {

        }

        /// <summary>
        /// Mkdirs also creates missing parent folders. The camera writes its photos into this
        /// directory.
        /// </summary>
        void CreateDirectoryForPictures()
        {
            CameraApp._dir = new Java.IO.File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures), "SmartMeasure");
            if (!CameraApp._dir.Exists())
            {
                CameraApp._dir.Mkdirs();
            }
        }


        /// <summary>
        /// ToList()[0] throws ArgumentOutOfRangeException when nothing matches, so ProjectsProvider
        /// must hold the IDs of an existing project and instance before this fragment is created.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            var projID = ProjectsProvider.Instance.ProjID;
            var posID = ProjectsProvider.Instance.PosID;
            var instID = ProjectsProvider.Instance.InstID;
            
            _project = ProjectsProvider.Instance.projects.Where(x => x.ID == projID).ToList<Project>()[0];
            _position = ProjectsProvider.Instance.LoadPositionAndInstance(projID,posID,instID);
      
            _instance = _position.Instances.Where(x => x.ID == instID).ToList<Instance>()[0];

            // The camera menu item builds its file path inside this directory, so it has to exist
            // first.
            CreateDirectoryForPictures();

            base.OnCreate(savedInstanceState);
            // Without this call OnCreateOptionsMenu is not invoked for this fragment.
            SetHasOptionsMenu(true);

        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // View is already inflated here, because OnCreateView runs before this method.
            RelativeLayout layoutInstallationPlace = View.FindViewById<RelativeLayout>(Resource.Id.layoutInstallationPlace);
            img = View.FindViewById<ImageView>(Resource.Id.imageInstallationPlace);

            // An empty picture id means no photo is assigned; ReloadImage sets these visibilities
            // again.
            if (_instance.LocationPictureGUID == "")
            {
                img.Visibility = ViewStates.Gone;
            }
            else
            {
                img.Visibility = ViewStates.Visible;
            }

            img.Click += img_Click;

            ReloadImage();

            // The ImageView has no width until layout has run, so the width is read in a posted
            // callback. The flag keeps the rectangles from being built twice for one view.
            layoutInstallationPlace.Post(() =>
                {
                    imageViewWidth = img.Width;
                if (!isSelectorsCreated)
                {
                    isSelectorsCreated = true;
                    RefreshSelectors(layoutInstallationPlace);
                }
                }
            );
        }

        /// <summary>
        /// Sends the picture id and the current rectangle in picture coordinates to the editor; the
        /// edited values come back in OnActivityResult under reqCodeSelectionEditor. Each
        /// rectangle's Click handler also calls this method.
        /// </summary>
        void img_Click (object sender, EventArgs e)
        {
            Intent intent = new Intent(Activity, typeof(EditSelectionActivity));
            intent.PutExtra(ArgKeys.ARG_IMAGE, _instance.LocationPictureGUID);
            intent.PutExtra(ArgKeys.ARG_X, _instance.Left);
            intent.PutExtra(ArgKeys.ARG_Y, _instance.Top);
            intent.PutExtra(ArgKeys.ARG_WIDTH, _instance.WidthInPicture);
            intent.PutExtra(ArgKeys.ARG_HEIGHT, _instance.HeightInPicture);

            StartActivityForResult(intent, reqCodeSelectionEditor);
        }

        void RefreshSelectors(RelativeLayout layoutInstallationPlace)
        {
            ratio = imageViewWidth / imageWidth;
            // Removes old rectangles from the last child to the first, so removing one does not
            // shift the indices still to be visited.
            for (int i = layoutInstallationPlace.ChildCount - 1; i >= 0; i--)
            {
                View v = layoutInstallationPlace.GetChildAt(i);
                if (v is RectangleSelectionView )
                {
                    layoutInstallationPlace.RemoveViewAt(i);
                }
            }

            // Loads every position of the project, so rectangles of other positions that share
            // this photo are shown as well.
            List<Position> posList = ProjectsProvider.Instance.LoadPositionsMainList(_position.ProjectID);

            foreach (Position posItem in posList)
            {
                // cnt is the instance's 1-based place within its position and also counts
                // instances on other photos, so the third instance of position 4 is labelled
                // "4/3".
                int cnt = 0;
                foreach (Instance item in posItem.Instances)
                {
                    cnt++;
                    if (item.LocationPictureGUID != "" && item.LocationPictureGUID == _instance.LocationPictureGUID)
                    {
                        RectangleSelectionView v = new RectangleSelectionView(Activity);
                        v.Text = posItem.PosNo + "/" + cnt.ToString();
                        // The scaled density is truncated before multiplying: 2.625 becomes 2,
                        // giving a text size of 16.
                        v.TextSize = 8 * (int)DeviceInfoProvider.dispMetr.ScaledDensity;
                        // The current instance is drawn half-transparent red (alpha 128 of 255),
                        // every other one quarter-transparent blue (alpha 64).
                        if (item.ID == this._instance.ID)
                        {
                            v.fillColor = Color.Argb(128, 255, 0, 0);
                        }
                        else
                        {
                            v.fillColor = Color.Argb(64, 0, 0, 255);
                        }

                        // Picture coordinates turn into view pixels: Left 800 with ratio 0.25
                        // gives a left margin of 200.
                        float left = item.Left * ratio;
                        float top = item.Top * ratio;
                        float width = item.WidthInPicture * ratio;
                        float height = item.HeightInPicture * ratio;

                        RelativeLayout.LayoutParams lp = new RelativeLayout.LayoutParams(Convert.ToInt32(width), Convert.ToInt32(height));
                        lp.AddRule(LayoutRules.AlignParentLeft, Resource.Id.imageInstallationPlace);
                        lp.AddRule(LayoutRules.AlignParentTop, Resource.Id.imageInstallationPlace);
                        lp.LeftMargin = (int)left;
                        lp.TopMargin = (int)top;
                        v.LayoutParameters = lp;
                        layoutInstallationPlace.AddView(v, lp);

                        v.Click += img_Click;

                        // A long press on another instance's rectangle makes that instance the
                        // selected one; a long press on the current one does nothing.
                        v.LongClick += (object sender, View.LongClickEventArgs e) =>
                        {
                            if (item.ID != this._instance.ID)
                            {
                                ProjectsProvider.Instance.PosID = posItem.ID;
                                ProjectsProvider.Instance.InstID = item.ID;
                                // The list index is looked up in a freshly loaded main list, so it
                                // matches what the positions list shows.
                                ProjectsProvider.Instance.index = ProjectsProvider.Instance.GetCellIndexByInstanceID(ProjectsProvider.Instance.LoadPositionsMainList(_position.ProjectID), item.ID);
                                ProjectsProvider.Instance.top = 0;

                                if (DeviceInfoProvider.isTablet)
                                {
                                    (this.Activity as MainActivity).RefreshPositionsList();
                                }

                                // Without an expanded position container, the main screen shows the
                                // new instance in its header and in this tab. Otherwise the
                                // expanded container is replaced.
                                if (Activity.FindViewById(Resource.Id.expandedPositionFragment) == null)
                                {
                                    (this.Activity as MainActivity).ShowSelectedInstance();
                                }
                                else
                                {
                                    // A new DetailsFragment replaces the expanded container and
                                    // reads the IDs just stored in ProjectsProvider.
                                    DetailsFragment fragment = new DetailsFragment();
                                    
                                    FragmentTransaction transaction = FragmentManager.BeginTransaction();

                                    transaction.Replace(Resource.Id.expandedPositionFragment, fragment);
                                    transaction.Commit();
                                }
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Updates the texts and the photo to match the current picture id and records the
        /// picture's pixel size on the instance.
        /// </summary>
        void ReloadImage()
        {
            TextView tv1 = View.FindViewById<TextView>(Resource.Id.textNoPhoto);
            TextView tv2 = View.FindViewById<TextView>(Resource.Id.textNoPhoto1);
            tv1.Text = GlobalTranslation.Instance.Tx("Kein Foto ausgewählt", 500, 512);
            tv2.Text = GlobalTranslation.Instance.Tx("Bitte tippen Sie auf das Kamerasymbol oben rechts um ein Foto auszuwählen.", 500, 513);

            if (_instance.LocationPictureGUID != "")
            {
                tv1.Visibility = ViewStates.Gone;
                tv2.Visibility = ViewStates.Gone;
                img.Visibility = ViewStates.Visible;

                string externalPath = SettingsProvider.Instance.InstPath;

                string path = System.IO.Path.Combine(externalPath, PathProvider.GetPicturesFolder(), _instance.LocationPictureGUID);

                // Files copied by OnActivityResult carry a ".jpg" suffix, so a missing
                // extensionless path is tried again with that suffix.
                if (!File.Exists(path))
                {
                    path = path + ".jpg";
                }

                Uri uri = Uri.FromFile(new Java.IO.File(path));

                RectF rectFoptions = ImageTool.getImageRectF(Activity, uri, 1f);
                // This width feeds the ratio used by RefreshSelectors.
                imageWidth = rectFoptions.Width();

                // The size is only stored on the instance here; SetImage saves it afterwards.
                _instance.PictureWidth = rectFoptions.Width();

                _instance.PictureHeight = rectFoptions.Height();
                
                // On tablets the thumbnail is two thirds of the screen width, for example 1280 px
                // on a 1920 px wide screen.
                if (DeviceInfoProvider.isTablet)
                {
                    img.SetImageBitmap(ImageTool.getThumbnail(Activity, uri, DeviceInfoProvider.dispMetr.WidthPixels * 2 / 3));
                }
                else
                {
                    img.SetImageBitmap(ImageTool.getThumbnail(Activity, uri, DeviceInfoProvider.dispMetr.WidthPixels));
                }
                
                img.Invalidate();
            }
            else
            {
                img.Visibility = ViewStates.Gone;
                tv1.Visibility = ViewStates.Visible;
                tv2.Visibility = ViewStates.Visible;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// attachToRoot is false because the fragment manager adds the returned view to the
        /// container itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.TabInstallationPlaceFragment,
                container, false);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.InstallationPlace, menu);

            var lastImageItem = menu.FindItem(Resource.Id.menu_last_image);
            var projectImagesItem = menu.FindItem(Resource.Id.menu_project_images);
            var chooseImageItem = menu.FindItem(Resource.Id.menu_image);
            var cameraItem = menu.FindItem(Resource.Id.menu_camera);

            lastImageItem.SetTitle(GlobalTranslation.Instance.Tx("Vorheriges Foto", 500, 514));
            projectImagesItem.SetTitle(GlobalTranslation.Instance.Tx("Projektordner", 500, 515));
            chooseImageItem.SetTitle(GlobalTranslation.Instance.Tx("Foto auswählen", 500, 516));
            cameraItem.SetTitle(GlobalTranslation.Instance.Tx("Foto aufnehmen", 500, 517));

            // "Previous photo" is offered only once a photo has been chosen before.
            if (!string.IsNullOrEmpty(SettingsProvider.Instance.LastImage))
            {
                lastImageItem.SetVisible(true);
            }
            else
            {                
                lastImageItem.SetVisible(false);
            }
            
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Every result other than Ok is ignored and leaves the project unchanged.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                // Any successful result marks the project as changed, whichever activity returned
                // it.
                _project.HasChanges = true;
                
                RelativeLayout layoutInstallationPlace = View.FindViewById<RelativeLayout>(Resource.Id.layoutInstallationPlace);

                if (requestCode == reqCodeSelectionEditor)
                {
                    // The editor returns the rectangle in picture pixels; it is stored unscaled
                    // and only RefreshSelectors scales it for display.
                    _instance.Left = data.Extras.GetFloat(ArgKeys.ARG_X);
                    _instance.Top = data.Extras.GetFloat(ArgKeys.ARG_Y);
                    _instance.HeightInPicture = data.Extras.GetFloat(ArgKeys.ARG_HEIGHT);
                    _instance.WidthInPicture = data.Extras.GetFloat(ArgKeys.ARG_WIDTH);

                    // Saved before redrawing, so RefreshSelectors, which loads the positions
                    // again, finds the new rectangle.
                    _position.Instances.Save();

                    RefreshSelectors(layoutInstallationPlace);
                }

                Android.Net.Uri originalUri = null;
                if ((requestCode == reqCodeCameraGalery) || (requestCode == reqCodeProjectGalery))
                {
                    // A camera started with ExtraOutput can return no intent; the photo is then in
                    // the file chosen when the camera was started.
                    if (data == null)
                    {
                        originalUri = Android.Net.Uri.FromFile(CameraApp._file);
                    }
                    else if (requestCode == reqCodeProjectGalery)
                    {
                        // The project gallery returns the file path and the picture id as extras.
                        var imagePath = data.GetStringExtra("imagePath");

                        originalUri = Android.Net.Uri.FromFile(new Java.IO.File(imagePath));
                    }
                    else
                    {

                        // From the chooser, the picked content URI is used; without one the camera
                        // file is taken.
                        if (data.Data == null)
                        {
                            originalUri = Android.Net.Uri.FromFile(CameraApp._file);
                        }
                        else
                        {
                            originalUri = data.Data;
                        }
                    }
                    // Logs Gallery when the URI came from the returned intent or from the project
                    // gallery, otherwise Camera.
                    InsightsLogger.GetInsightsLogger().PictureChosen(originalUri == data?.Data || requestCode == reqCodeProjectGalery ? InsightsLogger.PictureSource.Gallery : InsightsLogger.PictureSource.Camera);

                    string imageGUID;

                    // Project gallery pictures keep their existing id; any other source gets an id
                    // derived from the URI.
                    if (requestCode == reqCodeProjectGalery)
                    {
                        imageGUID = data.GetStringExtra("imageGUID");
                    }
                    else
                    {
                        imageGUID = ImageTool.getPhotoId(Activity, originalUri);
                    }

                    string externalPath = SettingsProvider.Instance.InstPath;

                    var outputPath = System.IO.Path.Combine(externalPath, PathProvider.GetPicturesFolder(), imageGUID + ".jpg");

                    // A file already stored under this id is neither copied nor rotated again, so
                    // choosing the same photo twice leaves it as it was.
                    if (!File.Exists(outputPath))
                    {
                        using (Stream inS = Activity.ContentResolver.OpenInputStream(originalUri))
                        using (FileStream outS = new FileStream(outputPath, FileMode.Create))
                        {
                            inS.CopyTo(outS);
                        }

                        Nordator.Mobile.Components.Droid.ImageTool.RotateImage(outputPath, 90);
                    }

                    // Remembered for the "previous photo" menu item.
                    SettingsProvider.Instance.LastImage = imageGUID;

                    SetImage(imageGUID);
                }
            }
        }

        /// <summary>
        /// Assigns a picture to the current instance and stores it with the picture's size. The
        /// rectangle is set to zero because its coordinates belong to the previous picture. An empty
        /// id shows the "no photo" texts.
        /// </summary>
        void SetImage(string imgID)
        {
            // Resetting to zero also applies to an empty id, so removing the photo clears the
            // rectangle too.
            RelativeLayout layoutInstallationPlace = View.FindViewById<RelativeLayout>(Resource.Id.layoutInstallationPlace);

            _instance.LocationPictureGUID = imgID;

            _instance.WidthInPicture = 0;
            _instance.HeightInPicture = 0;
            _instance.Top = 0;
            _instance.Left = 0;

            ReloadImage();
            // Saving after ReloadImage stores the picture size that ReloadImage wrote onto the
            // instance.
            _position.Instances.Save();

            // Posted so the width is read after the view has laid out the new bitmap; the result
            // replaces the old rectangles.
            img.Handler.Post(new Java.Lang.Runnable(() =>
            {
                imageViewWidth = img.Width;
                RefreshSelectors(layoutInstallationPlace);
            }));

            (this.Activity as MainActivity).RefreshPositionsList();

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
            case Resource.Id.menu_info:
                 ArticlesInfoFragment dlgAbout = new ArticlesInfoFragment();
                 dlgAbout.ShowsDialog =true;
                 dlgAbout.Show(FragmentManager, "Info");
            break;

                case Resource.Id.menu_image:
                    // Uses request code 1 like the camera; OnActivityResult takes data.Data as the
                    // picked image.
                    Intent intent = new Intent();
                    intent.SetType("image/*");
                    intent.SetAction(Intent.ActionGetContent);
                    StartActivityForResult(
                        Intent.CreateChooser(intent, "Select Picture"), reqCodeCameraGalery);
                    break;

                case Resource.Id.menu_camera:
                    Intent intentCamera = new Intent(Android.Provider.MediaStore.ActionImageCapture);

                    // A new GUID in the name gives every capture its own file in the pictures
                    // directory.
                    CameraApp._file = new Java.IO.File(CameraApp._dir, string.Format("myPhoto_{0}.jpg", GUIDGenerator.GetNewGUID()));

                    // ExtraOutput makes the camera write the full-size photo to this file instead
                    // of returning it in the intent.
                    intentCamera.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(CameraApp._file));

                    StartActivityForResult(intentCamera, reqCodeCameraGalery);
                    break;

                case Resource.Id.menu_project_images:
                    Intent intentGallery = new Intent(Activity, typeof(GalleryActivity));

                    // The gallery is opened on the same pictures folder that OnActivityResult
                    // copies into and is given the project ID.
                    var dir = System.IO.Path.Combine(SettingsProvider.Instance.InstPath, PathProvider.GetPicturesFolder());

                    intentGallery.PutExtra("dir", dir);
                    intentGallery.PutExtra("projectID", _project.ID);

                    StartActivityForResult(intentGallery, reqCodeProjectGalery);
                    break;

                case Resource.Id.menu_last_image:
                    // Reuses the stored picture id directly; no copying is needed because that
                    // file was stored when it was first chosen.
                    SetImage(SettingsProvider.Instance.LastImage);
                    InsightsLogger.GetInsightsLogger().PictureChosen(InsightsLogger.PictureSource.Previous);
                    _project.HasChanges = true;
                    break;

                // Removal happens only after confirmation; the negative button just closes the
                // dialog.
                case Resource.Id.menu_delete:
                    AlertDialog dlg = new AlertDialog.Builder(Activity)
                        .SetTitle(GlobalTranslation.Instance.Tx("Bestätigung", 500, 518))
                        .SetMessage(GlobalTranslation.Instance.Tx("Soll das Element wirklich gelöscht werden?", 500, 519))
                        .SetNegativeButton(GlobalTranslation.Instance.Tx("Nein", 500, 520), (s,a)=>
                        {
                        })
                        .SetPositiveButton(GlobalTranslation.Instance.Tx("Ja", 500, 521), (s,a)=>
                        {
                            // SetImage with an empty id hides the photo, shows the "no photo"
                            // texts, zeroes the rectangle and saves.
                            _instance.LocationPictureGUID = "";
                            SetImage(_instance.LocationPictureGUID);
                            _project.HasChanges = true;
                        })
                        .Create();

                    dlg.Show();
                    break;
            }

            // Every item is passed on to the base class after being handled here.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnDestroy()
        {
            // Drops the references to the loaded data when the fragment is destroyed.
            _project = null;
            _position = null;
            _instance = null;

            base.OnDestroy();
        }

        public override void OnDestroyView()
        {
            // Hides the soft keyboard using the window token of the view before the view is taken
            // down.
            InputMethodManager inputManager = Activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            inputManager.HideSoftInputFromWindow(View.WindowToken, HideSoftInputFlags.None);

            base.OnDestroyView();

            // Clearing the drawable releases the ImageView's reference to the bitmap.
            img.SetImageDrawable(null);
            // The rectangles went with the view; a new view gets them again.
            isSelectorsCreated = false;
        }
    }
}
