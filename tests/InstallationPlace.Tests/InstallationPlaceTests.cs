/*
 * Runs ordered steps on one app started with the demo project. Each step continues from the
 * current instance, pictures and settings that the previous step left. Steps use the positions
 * list, the options menu, the gallery and the selection editor. They check the instance's picture
 * fields both in memory and as read back from the database. Test pictures are small files of a
 * chosen size that the host hands out as the camera or picker result. Rectangles on the photo are
 * told apart by fill colour: half-transparent red for the current instance, fainter blue for
 * others sharing the picture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace InstallationPlace.Tests
{
    /// <summary>
    /// The installation-place tab on the demo project, step by step in one installation (the data
    /// classes keep the file system and the database in static fields): the steps run in the order
    /// of their names.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "InstallationPlace.Tests")]
    public class InstallationPlaceTests
    {
        /// <summary>
        /// A new folder for each run, which also holds the picture files written below.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-place-" + Guid.NewGuid().ToString("N"));

        static InstallationPlaceTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        /// <summary>
        /// Loaded anew on each access, and indexed by group in the steps.
        /// </summary>
        static Positions Positions { get { return ProjectsProvider.Instance.LoadPositionsMainList(ProjectsProvider.Instance.ProjID); } }

        /// <summary>
        /// Searches every instance of every position for the current InstID. Single throws on no
        /// match or on more than one.
        /// </summary>
        static Instance Current { get { return Positions.SelectMany(p => p.Instances).Single(i => i.ID == ProjectsProvider.Instance.InstID); } }

        static ImageView Photo { get { return View<ImageView>(Resource.Id.imageInstallationPlace); } }

        static List<Nordator.Mobile.Components.Droid.RectangleSelectionView> Rectangles
        {
            get
            {
                var layout = View<RelativeLayout>(Resource.Id.layoutInstallationPlace);
                return Enumerable.Range(0, layout.ChildCount).Select(layout.GetChildAt).OfType<Nordator.Mobile.Components.Droid.RectangleSelectionView>().ToList();
            }
        }

        /// <summary>Shown pixels per picture pixel.</summary>
        static float Ratio { get { return Photo.Width / Current.PictureWidth; } }

        static void Tap(int group, int child)
        {
            var list = View<ExpandableListView>(Resource.Id.expListPositions);
            // Each group before the wanted one takes its header row plus one row per instance, and
            // +1 skips the wanted group's own header. For group 1, child 0, with two instances in
            // group 0: 1 + 2 + 0 + 1 = 4.
            int row = Enumerable.Range(0, group).Sum(g => 1 + Positions[g].Instances.Count) + child + 1;
            // The row's view must already be a child of the list.
            list.PerformItemClick(list.GetChildAt(row), row, 0);
            Host.RunPending();
        }

        static void Menu(int item)
        {
            Host.Current.SelectMenuItem(item);
            Host.RunPending();
        }

        /// <summary>A picture file of the given size (the header of a PNG).</summary>
        static string Picture(int width, int height)
        {
            // The file name carries the size, so each size gets its own file.
            var path = Path.Combine(DataDir, "picture" + width + "x" + height + ".png");
            var b = new byte[33];
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(b, 0);
            // On a little-endian machine BitConverter gives the low byte first. Reversing puts
            // width and height most significant byte first, at offsets 16 and 20, as PNG stores
            // them.
            Enumerable.Reverse(BitConverter.GetBytes(width)).ToArray().CopyTo(b, 16);
            Enumerable.Reverse(BitConverter.GetBytes(height)).ToArray().CopyTo(b, 20);
            b[24] = 8;
            b[25] = 2;
            File.WriteAllBytes(path, b);
            return path;
        }

        /// <summary>The instance as a restarted app reads it from the database.</summary>
        static Instance Stored(Instance instance)
        {
            return SmartMeasure.Tests.AppTestHost.StoredPositions().SelectMany(p => p.Instances).Single(i => i.ID == instance.ID);
        }

        /// <summary>
        /// Flattens the key names of each tracked event's data, skipping events that carry none.
        /// </summary>
        static IEnumerable<string> Tracked { get { return Xamarin.Insights.Tracked.Where(t => t.Value != null).SelectMany(t => t.Value.Keys); } }

        [Fact]
        public void Step1_TheTabShowsThePhotoWithTheRectangleAndStoresThePictureSize()
        {
            // Started with sendFeedback set. Later steps look for keys among the tracked events.
            SmartMeasure.Tests.AppTestHost.StartWithDemo(sendFeedback: true);
            // Selects the first instance of the first position.
            Tap(0, 0);

            var instance = Current;
            var picture = Android.Graphics.BitmapFactory.DecodeFile(instance.Picture);
            // The stored picture size must equal the decoded bitmap's size.
            Assert.Equal(new float[] { picture.Width, picture.Height }, new[] { instance.PictureWidth, instance.PictureHeight });
            Assert.Equal(ViewStates.Visible, Photo.Visibility);
            var mine = Rectangles.Single(r => r.fillColor == Android.Graphics.Color.Argb(128, 255, 0, 0));
            Assert.Equal(Positions[0].PosNo + "/1", mine.Text);
            var lp = (RelativeLayout.LayoutParams)mine.LayoutParameters;
            // Margins are picture coordinates times the shown ratio, truncated by the int cast.
            // The width is rounded by Convert.ToInt32 instead.
            Assert.Equal((int)(instance.Left * Ratio), lp.LeftMargin);
            Assert.Equal((int)(instance.Top * Ratio), lp.TopMargin);
            Assert.Equal(Convert.ToInt32(instance.WidthInPicture * Ratio), lp.Width);
            // No picture was chosen yet, so there is no previous one to offer.
            Assert.False(Host.Current.OptionsMenu.FindItem(Resource.Id.menu_last_image).IsVisible);
        }

        [Fact]
        public void Step2_APhotoFromTheCameraIsCopiedAndShown()
        {
            string before = Current.LocationPictureGUID;
            // A null camera result must leave the picture GUID unchanged.
            Host.CameraImage = null;
            Menu(Resource.Id.menu_camera);
            Assert.Equal(before, Current.LocationPictureGUID);

            Host.CameraImage = Picture(4000, 3000);
            Menu(Resource.Id.menu_camera);

            var instance = Current;
            Assert.NotEqual(before, instance.LocationPictureGUID);
            Assert.Equal(File.ReadAllBytes(Host.CameraImage), File.ReadAllBytes(instance.Picture));
            // A new picture resets the marked rectangle, so Left and WidthInPicture are 0.
            Assert.Equal(new[] { 4000f, 3000f, 0f, 0f }, new[] { instance.PictureWidth, instance.PictureHeight, instance.Left, instance.WidthInPicture });
            var stored = Stored(instance);
            Assert.Equal(new[] { 4000f, 3000f, 0f, 0f }, new[] { stored.PictureWidth, stored.PictureHeight, stored.Left, stored.WidthInPicture });
            // The new picture's GUID becomes the last image, which the last-image menu item
            // offers.
            Assert.Equal(instance.LocationPictureGUID, SettingsProvider.Instance.LastImage);
            Assert.Contains("Picture taken by camera", Tracked);
        }

        [Fact]
        public void Step3_APictureFromThePickerIsCopiedAndShown()
        {
            Host.PickerImage = Picture(2000, 1000);
            Menu(Resource.Id.menu_image);

            var instance = Current;
            Assert.Equal(File.ReadAllBytes(Host.PickerImage), File.ReadAllBytes(instance.Picture));
            Assert.Equal(2000f, instance.PictureWidth);
            Assert.Contains("Picture chosen from gallery", Tracked);
            Assert.Equal(1706, Photo.Width);
        }

        [Fact]
        public void Step4_APictureOfTheProjectIsChosenInTheGallery()
        {
            // Distinct non-empty picture GUIDs across all instances. Gallery cells are picked by
            // their index in this list.
            var used = Positions.SelectMany(p => p.Instances).Select(i => i.LocationPictureGUID).Where(g => g != "").Distinct().ToList();
            string demo = Positions[1].Instances[0].LocationPictureGUID;
            Menu(Resource.Id.menu_project_images);

            var grid = View<GridView>(Resource.Id.gridGallery);
            Assert.Equal(used.Count, grid.ChildCount);
            // Clicking the demo's picture goes back to the main activity with that picture set on
            // the current instance.
            grid.PerformItemClick(grid.GetChildAt(used.IndexOf(demo)), used.IndexOf(demo), 0);
            Host.RunPending();

            Assert.IsType<MainActivity>(Host.Current);
            Assert.Equal(demo, Current.LocationPictureGUID);
            Assert.Equal(demo, SettingsProvider.Instance.LastImage);
        }

        static void Drag(float x1, float y1, float x2, float y2)
        {
            // Down time 0 and event times 0, 100 and 200, with the move at the midpoint.
            var image = View<ImageView>(Resource.Id.imageEditSelection);
            image.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x1, y1, MetaState.None));
            image.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Move, (x1 + x2) / 2, (y1 + y2) / 2, MetaState.None));
            image.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, x2, y2, MetaState.None));
        }

        [Fact]
        public void Step5_TheRectangleIsMarkedOnThePhoto()
        {
            Photo.PerformClick();
            Host.RunPending();
            Assert.IsType<EditSelectionActivity>(Host.Current);
            float ratio = View<ImageView>(Resource.Id.imageEditSelection).Width / Current.PictureWidth;
            // This drag is followed by Back, which leaves the rectangle unset with WidthInPicture
            // 0.
            Drag(100, 50, 20, 10);
            Host.Current.OnBackPressed();
            Host.RunPending();
            Assert.Equal(0f, Current.WidthInPicture);

            Photo.PerformClick();
            Host.RunPending();
            // A drag from (300, 250) to (100, 50) marks a 200 x 200 box at (100, 50) on screen.
            // Dividing by the view's ratio gives picture coordinates.
            Drag(300, 250, 100, 50);
            Menu(Resource.Id.menu_Save);

            var instance = Current;
            Assert.IsType<MainActivity>(Host.Current);
            // Compared to two decimals, because dividing by the ratio gives inexact floats.
            Assert.Equal(new[] { 100 / ratio, 50 / ratio, 200 / ratio, 200 / ratio }.Select(v => Math.Round(v, 2)),
                new[] { instance.Left, instance.Top, instance.WidthInPicture, instance.HeightInPicture }.Select(v => Math.Round(v, 2)));
            Assert.Equal(instance.Left, Stored(instance).Left);
            var mine = Rectangles.Single(r => r.fillColor == Android.Graphics.Color.Argb(128, 255, 0, 0));
            Assert.Equal((int)(instance.Left * Ratio), ((RelativeLayout.LayoutParams)mine.LayoutParameters).LeftMargin);
        }

        [Fact]
        public void Step6_ThePreviousPhotoShowsTheOtherInstancesRectangle()
        {
            var other = Current;
            // Switches to the second position's first instance.
            Tap(1, 0);
            // The last-image item gives this instance the picture that was set last, the one the
            // previous instance holds.
            Menu(Resource.Id.menu_last_image);

            Assert.Equal(other.LocationPictureGUID, Current.LocationPictureGUID);
            Assert.Contains("Previous picture set to current", Tracked);
            Assert.True(Host.Current.OptionsMenu.FindItem(Resource.Id.menu_last_image).IsVisible);
            // The first position's rectangle shows on the shared picture in blue, at its own
            // place.
            var theirs = Rectangles.Single(r => r.Text == Positions[0].PosNo + "/1");
            Assert.Equal(Android.Graphics.Color.Argb(64, 0, 0, 255), theirs.fillColor);
            Assert.Equal((int)(other.Left * Ratio), ((RelativeLayout.LayoutParams)theirs.LayoutParameters).LeftMargin);
            // One rectangle for each instance that uses this picture.
            Assert.Equal(Positions.SelectMany(p => p.Instances).Count(i => i.LocationPictureGUID == other.LocationPictureGUID), Rectangles.Count);
        }

        [Fact]
        public void Step7_LongPressingTheOtherRectangleSwitchesToItsInstance()
        {
            var other = Positions[0].Instances[0];
            // A long press makes the rectangle's instance the current one.
            Rectangles.Single(r => r.Text == Positions[1].PosNo + "/1").PerformLongClick();
            Host.RunPending();
            Assert.Equal(Positions[1].Instances[0].ID, ProjectsProvider.Instance.InstID);

            Rectangles.Single(r => r.Text == Positions[0].PosNo + "/1").PerformLongClick();
            Host.RunPending();

            Assert.Equal(other.ID, ProjectsProvider.Instance.InstID);
            Assert.Equal(Positions[0].ID, ProjectsProvider.Instance.PosID);
            Assert.Equal(Positions[0].PosNo, View<ViewFlipper>(Resource.Id.viewFlipper).CurrentView.FindViewById<TextView>(Resource.Id.textHeaderPositionName).Text);
            Assert.Equal(Positions[0].PosNo + "/1", Rectangles.Single(r => r.fillColor == Android.Graphics.Color.Argb(128, 255, 0, 0)).Text);

            Menu(Resource.Id.menu_delete);
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();
            Host.RunPending();
            // Deleting the first instance's picture leaves the second instance's picture in place.
            Assert.Equal("", other.LocationPictureGUID);
            Assert.NotEqual("", Positions[1].Instances[0].LocationPictureGUID);
        }

        [Fact]
        public void Step8_ThePhotoIsRemoved()
        {
            Tap(1, 0);
            Menu(Resource.Id.menu_delete);
            // The negative button keeps the picture.
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Negative).PerformClick();
            Assert.NotEqual("", Current.LocationPictureGUID);

            Menu(Resource.Id.menu_delete);
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();
            Host.RunPending();

            // After confirming, the picture is cleared, the photo gives way to the no-photo text,
            // and no rectangles remain.
            Assert.Equal("", Current.LocationPictureGUID);
            Assert.Equal(ViewStates.Gone, Photo.Visibility);
            Assert.Equal(ViewStates.Visible, View<TextView>(Resource.Id.textNoPhoto).Visibility);
            Assert.Empty(Rectangles);
        }
    }
}
