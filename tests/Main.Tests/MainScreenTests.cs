/*
 * Walks the main screen on the demo project in one installation: the position list and its icons,
 * selecting an instance and its header, swiping between instances, editing a description, then
 * copying, raising quantity, deleting and restoring, and finally switching projects. The steps
 * share static state, and each one changes the list the next one sees, so the orderer runs them by
 * name. The helpers reload the positions from the provider on every use and work out list rows
 * from them, so indexes follow the changes of earlier steps. After every UI action RunPending is
 * called before the checks.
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

namespace Main.Tests
{
    /// <summary>
    /// The main screen on the demo project, step by step in one installation (the data classes keep
    /// the file system and the database in static fields): the steps run in the order of their names.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "Main.Tests")]
    public class MainScreenTests
    {
        /// <summary>
        /// A fresh GUID gives each run a data directory that no earlier run has used.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-main-" + Guid.NewGuid().ToString("N"));

        static MainScreenTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        /// <summary>
        /// Looks in the current activity, so it returns null for views the current layout lacks, as
        /// Step8 checks for the flipper.
        /// </summary>
        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        static ExpandableListView List { get { return View<ExpandableListView>(Resource.Id.expListPositions); } }

        /// <summary>
        /// Reloaded from the provider for the current project on every access, so it includes
        /// positions added or removed by earlier steps.
        /// </summary>
        static Positions Positions { get { return ProjectsProvider.Instance.LoadPositionsMainList(ProjectsProvider.Instance.ProjID); } }

        /// <summary>The list row of a position (child -1) or of one of its instances.</summary>
        static int Row(int group, int child = -1)
        {
            // Each earlier position adds its header row plus one row per instance; with 2
            // instances in position 0, Row(1) = 3 + -1 + 1 = 3 and Row(1, 0) = 4.
            int row = 0;
            for (int g = 0; g < group; g++) row += 1 + Positions[g].Instances.Count;
            // This matches the list only while every position shows all its instances, which Step1
            // checks through the child count.
            return row + child + 1;
        }

        static void Tap(int row)
        {
            List.PerformItemClick(List.GetChildAt(row), row, 0);
            Host.RunPending();
        }

        /// <summary>
        /// Returns the dialog tagged "Options", or null if the long press opened none.
        /// </summary>
        static DialogFragment LongPress(int row)
        {
            List.PerformItemLongClick(List.GetChildAt(row), row, 0);
            Host.RunPending();
            return Host.Current.FragmentManager.FindFragmentByTag<DialogFragment>("Options");
        }

        static void Click(DialogFragment dialog, int button)
        {
            dialog.View.FindViewById<Button>(button).PerformClick();
            Host.RunPending();
        }

        /// <summary>
        /// Reads from the flipper's current view, the header of the selected instance.
        /// </summary>
        static string Header(int id) { return View<ViewFlipper>(Resource.Id.viewFlipper).CurrentView.FindViewById<TextView>(id).Text; }

        /// <summary>
        /// Returns the resource id of the drawable in the row's image view.
        /// </summary>
        static int Icon(int row, int id) { return ((ImageView)List.GetChildAt(row).FindViewById(id)).Drawable.ResourceId; }

        [Fact]
        public void Step1_TheListShowsPositionsAndInstancesWithTheirStatusIcons()
        {
            // Starts the app with the demo project, so every later step depends on it running
            // first.
            SmartMeasure.Tests.AppTestHost.StartWithDemo();

            var positions = Positions;
            // One row per position and per instance means every position is expanded.
            Assert.Equal(positions.Count + positions.Sum(p => p.Instances.Count), List.ChildCount);
            Assert.Equal(positions[1].PosNo, List.GetChildAt(Row(1)).FindViewById<TextView>(Resource.Id.txtPosition).Text);
            var first = positions[0].Instances[0];
            // The location icon depends on the instance's picture GUID: place_online when it is
            // not empty, location otherwise.
            Assert.Equal(first.LocationPictureGUID != "" ? Resource.Drawable.place_online : Resource.Drawable.location, Icon(Row(0, 0), Resource.Id.imgLocationImage));
            // Either icon variant is accepted, since which one shows depends on the demo data's
            // state.
            Assert.Contains(Icon(Row(0, 0), Resource.Id.imgDetails), new[] { Resource.Drawable.document, Resource.Drawable.document_attention });
            Assert.Contains(Icon(Row(0, 0), Resource.Id.imgErrors), new[] { Resource.Drawable.wrench, Resource.Drawable.tool_warning });
            Assert.Equal(new[] { "Installation place", "Site dimensions", "Element dimensions", "Additional items" },
                Enumerable.Range(0, 4).Select(i => Host.Current.ActionBar.GetTabAt(i).Text));
        }

        [Fact]
        public void Step2_SelectingAnInstanceShowsItsHeader()
        {
            // Tapping an instance row sets both the position and the instance id in the provider.
            Tap(Row(1, 0));

            var position = Positions[1];
            Assert.Equal(position.ID, ProjectsProvider.Instance.PosID);
            Assert.Equal(position.Instances[0].ID, ProjectsProvider.Instance.InstID);
            Assert.Equal(position.PosNo, Header(Resource.Id.textHeaderPositionName));
            Assert.StartsWith("Dimensions: ", Header(Resource.Id.textHeaderDimensions));
            // Exactly one row, the tapped one, carries the selection colour.
            Assert.Equal(new[] { Row(1, 0) }, Highlighted());
        }

        static IEnumerable<int> Highlighted()
        {
            var selected = Nordator.Mobile.Components.Droid.ColorProvider.FromRGB(AppColors.PrimaryColor);
            // Only rows whose background is a ColorDrawable of the primary colour count; rows with
            // any other background are skipped.
            return Enumerable.Range(0, List.ChildCount).Where(i => List.GetChildAt(i).Background is Android.Graphics.Drawables.ColorDrawable && ((Android.Graphics.Drawables.ColorDrawable)List.GetChildAt(i).Background).Color == selected).ToList();
        }

        [Fact]
        public void Step3_SwipingGoesToTheNextAndThePreviousInstance()
        {
            var positions = Positions;
            // The tab fragment before the swipe is kept, to check that the swipe puts a new one in
            // the main frame.
            var tab = Host.Current.FragmentManager.FindFragmentById(Resource.Id.frameMain);
            // A swipe from x 700 to x 100 goes to the next instance: the second of position 1 if
            // it has one, otherwise the first of position 2; the reverse swipe goes back.
            Swipe(700, 100);
            Assert.Equal(positions[1].Instances.Count > 1 ? positions[1].Instances[1].ID : positions[2].Instances[0].ID, ProjectsProvider.Instance.InstID);
            Assert.NotSame(tab, Host.Current.FragmentManager.FindFragmentById(Resource.Id.frameMain));

            Swipe(100, 700);
            Assert.Equal(positions[1].Instances[0].ID, ProjectsProvider.Instance.InstID);
            Assert.Equal(positions[1].PosNo, Header(Resource.Id.textHeaderPositionName));
        }

        static void Swipe(float fromX, float toX)
        {
            var flipper = View<ViewFlipper>(Resource.Id.viewFlipper);
            // A Down at time 0 and an Up 200 later at the same height, with no Move in between,
            // form the swipe.
            flipper.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, fromX, 20, MetaState.None));
            flipper.DispatchTouchEvent(MotionEvent.Obtain(0, 200, MotionEventActions.Up, toX, 20, MetaState.None));
            Host.RunPending();
        }

        [Fact]
        public void Step4_TheEditedDescriptionShowsInTheList()
        {
            var edit = View<ViewFlipper>(Resource.Id.viewFlipper).CurrentView.FindViewById<EditText>(Resource.Id.editDescriptionText);
            edit.Text = "Left of the door";
            // The Done action stores the description, and the list row for that instance then
            // shows it as its comment.
            edit.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            Host.RunPending();

            Assert.Equal("Left of the door", List.GetChildAt(Row(1, 0)).FindViewById<TextView>(Resource.Id.txtComment).Text);
        }

        [Fact]
        public void Step4b_SelectingAnotherInstanceAfterTheListWasRebuiltMovesTheHighlight()
        {
            // After Step4 rebuilt the list, the highlight must still move with each tap to only
            // the tapped row.
            Tap(Row(0, 0));
            Assert.Equal(new[] { Row(0, 0) }, Highlighted());
            Tap(Row(1, 0));
            Assert.Equal(new[] { Row(1, 0) }, Highlighted());
        }

        [Fact]
        public void Step4c_AnInstanceOfAPositionWithoutADrawingShowsItsHeader()
        {
            // Deleting the image file for the current colour setting leaves position 2 without a
            // drawing.
            File.Delete(Positions[2].GetImageFile(SettingsProvider.Instance.DisplayProfileColours));
            Tap(Row(2, 0));

            Assert.Equal(Positions[2].PosNo, Header(Resource.Id.textHeaderPositionName));
            Assert.Null(View<ViewFlipper>(Resource.Id.viewFlipper).CurrentView.FindViewById<ImageView>(Resource.Id.imageHeaderPosition).Drawable);
            // Position 1's first instance is selected again, so Step8 deletes the selected
            // position.
            Tap(Row(1, 0));
        }

        [Fact]
        public void Step5_CopyingAPositionAddsItToTheList()
        {
            int count = Positions.Count;
            string posNo = Positions[0].PosNo;
            // The copy gets the first position's number with " Copy" appended, and the list gains
            // its header and instance rows.
            Click(LongPress(Row(0)), Resource.Id.btnPositionCopy);

            Assert.Equal(count + 1, Positions.Count);
            Assert.Contains(Positions, p => p.PosNo == posNo + " Copy");
            Assert.Equal(Positions.Count + Positions.Sum(p => p.Instances.Count), List.ChildCount);
        }

        [Fact]
        public void Step6_RaisingTheQuantityAddsAnInstance()
        {
            int instances = Positions[0].Instances.Count;
            // The new instance is last, at zero-based child index instances, and its shown index
            // is one-based, instances + 1; the stored positions show the same count.
            Click(LongPress(Row(0)), Resource.Id.btnPositionRaiseQty);

            Assert.Equal(instances + 1, Positions[0].Instances.Count);
            Assert.Equal((instances + 1).ToString(), List.GetChildAt(Row(0, instances)).FindViewById<TextView>(Resource.Id.txtInstanceIndex).Text);
            Assert.Equal(instances + 1, SmartMeasure.Tests.AppTestHost.StoredPositions().Single(p => p.ID == Positions[0].ID).Instances.Count);
        }

        [Fact]
        public void Step7_AnInstanceIsDeletedAndRestored()
        {
            var instance = Positions[0].Instances[0];
            var options = LongPress(Row(0, 0));
            // The same button reads "Delete" on an active instance and "Restore" on a deleted one,
            // and each click switches the state both in memory and in storage.
            Assert.Equal("Delete", options.View.FindViewById<Button>(Resource.Id.btnInstanceDelete).Text);
            Click(options, Resource.Id.btnInstanceDelete);
            Assert.Equal(Instance.State.Deleted, instance.InstanceState);
            Assert.Equal(Instance.State.Deleted, SmartMeasure.Tests.AppTestHost.StoredPositions()[0].Instances.Single(i => i.ID == instance.ID).InstanceState);

            options = LongPress(Row(0, 0));
            Assert.Equal("Restore", options.View.FindViewById<Button>(Resource.Id.btnInstanceDelete).Text);
            Click(options, Resource.Id.btnInstanceDelete);
            Assert.Equal(Instance.State.Active, instance.InstanceState);
            Assert.Equal(Instance.State.Active, SmartMeasure.Tests.AppTestHost.StoredPositions()[0].Instances.Single(i => i.ID == instance.ID).InstanceState);
        }

        [Fact]
        public void Step8_DeletingTheSelectedPositionRemovesItAndItsHeader()
        {
            var position = Positions[1];
            // Deleting the selected position also clears the instance id to -1 and removes the
            // header flipper.
            Click(LongPress(Row(1)), Resource.Id.btnPositionDelete);

            Assert.DoesNotContain(Positions, p => p.ID == position.ID);
            Assert.DoesNotContain(SmartMeasure.Tests.AppTestHost.StoredPositions(), p => p.ID == position.ID);
            Assert.Equal(-1, ProjectsProvider.Instance.InstID);
            Assert.Null(View<ViewFlipper>(Resource.Id.viewFlipper));
        }

        [Fact]
        public void Step9_SwitchingTheProjectShowsItsPositions()
        {
            var main = Host.Current;
            // Extracting the demo project starts a new main activity; RunUntil waits until a main
            // activity other than the earlier one is current.
            main.StartActivity(typeof(ExtractDemoProjectActivity));
            Host.RunUntil(() => Host.Current is MainActivity && Host.Current != main);
            int current = ProjectsProvider.Instance.ProjID;

            View<TextView>(Resource.Id.ProjectName).PerformClick();
            Host.RunPending();
            // Clicking the project name opens the projects list; its child index is taken to
            // follow the provider's project order.
            var projects = Host.Current.FragmentManager.FindFragmentByTag<DialogFragment>("ProjectsListFragment").View as ViewGroup;
            var other = ProjectsProvider.Instance.projects.First(p => p.ID != current);
            projects.GetChildAt(ProjectsProvider.Instance.projects.IndexOf(other)).PerformClick();
            Host.RunPending();

            // After the switch the list shows the other project's positions and instances.
            Assert.Equal(other.ID, ProjectsProvider.Instance.ProjID);
            Assert.Equal(Positions[0].PosNo, List.GetChildAt(0).FindViewById<TextView>(Resource.Id.txtPosition).Text);
            Assert.Equal(Positions.Count + Positions.Sum(p => p.Instances.Count), List.ChildCount);
        }
    }
}
