/*
 * Runs ordered steps against one app that AppTestHost starts once with demo data, so each step
 * builds on what the previous steps left in the database and on screen. Step01 picks the demo's
 * second position, adds a door part and an auto-calculated transom part, and opens the element
 * tab. Later steps type into the drawing's arrow fields. They then check the stored values, the
 * header, the positions list and any dialog or toast. Values are read from the current instance's
 * PositionDimensions by orientation and partial number, where orientation 2 is the vertical chain.
 * From Step09 on, the older fragment replaces the new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Nordator.Mobile.Components.Droid;
using Resource = Nordator.Mobile.SmartMeasure.Droid.Resource;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace ElementDimensions.Tests
{
    /// <summary>
    /// The element-dimensions tab on the demo project's door with transom (1000 x 2720), given a
    /// door part (2200) and an auto transom part (520), step by step in one installation (steps run
    /// in the order of their names): first TEDFragment as the main screen's tab shows it, then the
    /// older TabElementDimensionsFragment in its place.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "ElementDimensions.Tests")]
    public class ElementDimensionsTests
    {
        /// <summary>
        /// A new folder for each run, passed to AppTestHost.Init, keeps the app's data apart from
        /// earlier runs.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-ed-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Index of the element-dimensions tab in the action bar.
        /// </summary>
        const int ElementTab = 2;

        /// <summary>
        /// The static constructor initialises the host once, before the first step uses the class.
        /// </summary>
        static ElementDimensionsTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        static Position Door { get { return ProjectsProvider.Instance.GetCurrentPosition(); } }

        static PositionDimensions Dims { get { return ProjectsProvider.Instance.GetCurrentInstance().PositionDimensions; } }

        /// <summary>
        /// Single throws if the current instance has no dimension, or more than one, for that
        /// orientation and partial number. A missing or doubled part therefore fails the step here.
        /// </summary>
        static string Value(int orientation, int partialNo) { return Dims.Single(d => d.Orientation == orientation && d.PartialNo == partialNo).Value; }

        static ElementDimensionLayout Drawing
        {
            // The drawing is the first child of the frame that the tab fills.
            get { return (ElementDimensionLayout)View<FrameLayout>(Resource.Id.framePositionDim).GetChildAt(0); }
        }

        static string Header { get { return View<ViewFlipper>(Resource.Id.viewFlipper).CurrentView.FindViewById<TextView>(Resource.Id.textHeaderDimensions).Text; } }

        /// <summary>The dimensions the positions list shows for the door.</summary>
        static string Listed
        {
            get
            {
                var list = View<ExpandableListView>(Resource.Id.expListPositions);
                // Only rows the list has already created as children are searched. First throws if
                // none of them shows the door's position number.
                return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                    .First(r => r.FindViewById<TextView>(Resource.Id.txtPosition)?.Text == Door.PosNo).FindViewById<TextView>(Resource.Id.txtMeasurements).Text;
            }
        }

        /// <summary>Focuses the field, types the value as the keyboard would and presses Done.</summary>
        static void Type(WSArrowView arrow, string value)
        {
            // Work posted when the field gains focus runs before the text changes.
            arrow.dimText.RequestFocus();
            Host.RunPending();
            // One Append per character, so text-change handlers see each partial value, as they
            // would from a keyboard.
            foreach (var c in value) arrow.dimText.Append(c.ToString());
            // Done commits the value. The queued work run after it lets the data and the screen
            // catch up before the assertions.
            arrow.dimText.OnEditorAction(ImeAction.Done);
            Host.RunPending();
        }

        static void SelectTab(int tab)
        {
            // RunPending lets the tab switch finish before the step reads the screen.
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(tab));
            Host.RunPending();
        }

        [Fact]
        public void Step01_TheTabShowsTheDimensionsWithTheAutoPart()
        {
            SmartMeasure.Tests.AppTestHost.StartWithDemo();
            // Changes of more than 10 percent warn. The warning shows the excess over 10, as
            // Step04 traces.
            SettingsProvider.Instance.DimensionChangeThreshold = 10;
            var provider = ProjectsProvider.Instance;
            // Index 1 is the demo position used as the door. Its first instance becomes current.
            var position = provider.LoadPositionsMainList(provider.ProjID)[1];
            provider.PosID = position.ID;
            provider.InstID = position.Instances[0].ID;
            // The parts are added before the instance is shown, so the tab builds its arrows from
            // them.
            AddDoorAndTransomParts(provider.GetCurrentPosition());
            ((MainActivity)Host.Current).ShowSelectedInstance();
            SelectTab(ElementTab);

            Assert.IsType<TEDFragment>(Host.Current.FragmentManager.FindFragmentByTag("TabElementDimensionsFragment"));
            // One width arrow and three height arrows: the total, the door part and the transom
            // part.
            Assert.Equal(new[] { "1000" }, Drawing.arrowsH.Select(a => a.dimText.Text));
            Assert.Equal(new[] { "2720", "2200", "520" }, Drawing.arrowsV.Select(a => a.dimText.Text));
            Assert.Equal("(Auto)", Drawing.arrowsV[2].comText.Text);
            Assert.Equal("Dimensions: 1000 x 2720", Header);
        }

        [Fact]
        public void Step02_EditingThePartInMmSpreadsTheDifferenceOntoTheAutoPart()
        {
            // arrowsV[1] is the door part. The auto transom takes what remains of the 2720 total:
            // 2720 − 2300 = 420.
            Type(Drawing.arrowsV[1], "2300");

            Assert.Equal("420", Drawing.arrowsV[2].dimText.Text);
            Assert.Equal(new[] { "2300", "420" }, new[] { Value(2, 1), Value(2, 2) });
            // The edit marks the current project as changed.
            Assert.True(ProjectsProvider.Instance.projects.Single(p => p.ID == ProjectsProvider.Instance.ProjID).HasChanges);
        }

        [Fact]
        public void Step03_TheHeaderAndTheListFollowTheTotal()
        {
            int dialogs = AlertDialog.Shown.Count;
            // The new total goes to the auto part: 2900 − 2300 = 600. Against 2720 the change is
            // about 6.6 percent, under the threshold, so no new dialog appears.
            Type(Drawing.arrowsV[0], "2900");

            Assert.Equal("600", Value(2, 2));
            Assert.Equal("Dimensions: 1000 x 2900", Header);
            Assert.Equal("Dimensions: 1000 x 2900", Listed);
            Assert.Equal(dialogs, AlertDialog.Shown.Count);
        }

        [Fact]
        public void Step04_AChangeOverTheThresholdWarns()
        {
            // 3100 against the default 2720 is 380 / 2720 ≈ 13.97 percent, which is 3.97 points
            // over the threshold of 10. The value is stored despite the warning.
            Type(Drawing.arrowsV[0], "3100");

            Assert.Equal("Dimension change threshold was exceeded by " + 3.97.ToString("0.00") + "%", AlertDialog.Shown.Last().Message);
            Assert.Equal("3100", Value(2, 0));
        }

        [Fact]
        public void Step05_AWrongChainIsRefused()
        {
            // 3200 is larger than the 3100 total, so the entry is refused and the stored door part
            // stays 2300.
            Type(Drawing.arrowsV[1], "3200");

            Assert.Equal("Incorrect values", Toast.Shown.Last().Text);
            Assert.Equal("2300", Value(2, 1));
        }

        [Fact]
        public void Step06_ResetRestoresTheDefaults()
        {
            // Confirming the delete item resets the values to the part defaults and marks the
            // transom as auto again. It also refreshes the tab, the header and the list.
            Host.Current.SelectMenuItem(Resource.Id.menu_delete);
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();
            Host.RunPending();

            Assert.Equal(new[] { "2720", "2200", "520" }, new[] { Value(2, 0), Value(2, 1), Value(2, 2) });
            Assert.True(Dims.Single(d => d.PartialNo == 2).IsAutoCalced);
            Assert.Equal(new[] { "2720", "2200", "520" }, Drawing.arrowsV.Select(a => a.dimText.Text));
            Assert.Equal("Dimensions: 1000 x 2720", Header);
            Assert.Equal("Dimensions: 1000 x 2720", Listed);
        }

        [Fact]
        public void Step07_InInchTheTabAndTheHeaderShowInch()
        {
            // Inch is set only while the tab is rebuilt and reset. Metric is then restored for the
            // later steps, and the texts shown keep the inch form.
            SettingsProvider.Instance.MeasureUnit = "inch";
            SelectTab(0);
            SelectTab(ElementTab);
            Host.Current.SelectMenuItem(Resource.Id.menu_delete);
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();
            Host.RunPending();
            SettingsProvider.Instance.MeasureUnit = "metric";

            // Shown values pass through Inch.MmToInch, so the expected texts are built the same
            // way.
            Assert.Equal(Inch.MmToInch(2200).ToString(), Drawing.arrowsV[1].dimText.Text);
            Assert.Equal("Dimensions: " + Inch.MmToInch(1000) + " x " + Inch.MmToInch(2720), Header);
        }

        [Fact]
        public void Step08_ArticleInfoOpensFromTheMenu()
        {
            // The info item opens the article info under the tag "Info".
            Host.Current.SelectMenuItem(Resource.Id.menu_info);
            Host.RunPending();

            Assert.IsType<ArticlesInfoFragment>(Host.Current.FragmentManager.FindFragmentByTag("Info"));
        }

        // The older screen (TabElementDimensionsFragment) in the main screen's tab container, under the tab's tag.

        static void ShowOld()
        {
            // Replace puts the older fragment in the main container under the tag the new tab
            // uses, and RunPending lets the commit run.
            Host.Current.FragmentManager.BeginTransaction().Replace(Resource.Id.frameMain, new TabElementDimensionsFragment(), "TabElementDimensionsFragment").Commit();
            Host.RunPending();
        }

        /// <summary>The old screen's arrow of the door's vertical dimension (0 total, 1 door, 2 transom).</summary>
        static WSArrowView OldArrow(int partialNo)
        {
            var coord = Door.DimensionCoordinates.Single(c => c.Orientation == 2 && c.PartialNo == partialNo);
            // An older-screen arrow's view id is its coordinate's ID plus 1000.
            return View<FrameLayout>(Resource.Id.layoutPositionDim).FindViewById<WSArrowView>(coord.ID + 1000);
        }

        [Fact]
        public void Step09_TheOldScreenSpreadsAnMmEditOntoTheAutoPart()
        {
            ShowOld();
            // Starting from the reset values, the transom again becomes 2720 − 2300 = 420.
            Type(OldArrow(1), "2300");

            Assert.Equal(new[] { "2300", "420" }, new[] { Value(2, 1), Value(2, 2) });
            Assert.Equal("420", OldArrow(2).dimText.Text);
            // The older screen's header still shows the total 2720, because a part edit does not
            // change it.
            Assert.Equal("Dimensions: 1000 x 2720", View<TextView>(Resource.Id.textViewPositions).Text);
        }

        [Fact]
        public void Step10_TheOldScreenRefusesAWrongChain()
        {
            // 2800 is more than the 2720 total. The older screen shows its own message, and both
            // parts stay as they were.
            Type(OldArrow(1), "2800");

            Assert.Equal("Values are incorrect!", Toast.Shown.Last().Text);
            Assert.Equal(new[] { "2300", "420" }, new[] { Value(2, 1), Value(2, 2) });
        }

        [Fact]
        public void Step11_TheOldScreenTakesAnInchEntryInMm()
        {
            SettingsProvider.Instance.MeasureUnit = "inch";
            ShowOld();
            // In inch the field opens a dialog for a whole number and a fraction.
            OldArrow(1).dimText.PerformClick();
            Host.RunPending();
            var dialog = Dialog.Shown.Last();
            dialog.FindViewById<EditText>(Resource.Id.editNumber).Text = "90";
            dialog.FindViewById<EditText>(Resource.Id.editNumerator).Text = "1";
            dialog.FindViewById<EditText>(Resource.Id.editDenominator).Text = "2";
            // 90 1/2 inch is stored in mm: 90.5 × 25.4 = 2298.7. That leaves 2720 − 2298.7 = 421.3
            // for the transom.
            dialog.FindViewById<Button>(Resource.Id.btnInchDone).PerformClick();
            Host.RunPending();
            // Metric is restored before the assertions, while the arrow text stays in the inch
            // form.
            SettingsProvider.Instance.MeasureUnit = "metric";

            Assert.Equal(2298.7f, Globalization.floatParse(Value(2, 1)), 3);
            Assert.Equal(421.3f, Globalization.floatParse(Value(2, 2)), 3);
            Assert.Equal(Inch.MmToInch(421.3f).ToString(), OldArrow(2).dimText.Text);
        }

        [Fact]
        public void Step12_TheOldScreensThresholdIsMeasuredAgainstTheDefault()
        {
            ShowOld();
            int dialogs = AlertDialog.Shown.Count;
            // Measured against the default 2720: 2460 is a change of 260 / 2720 ≈ 9.56 percent,
            // under 10, so no dialog appears.
            Type(OldArrow(0), "2460");
            Assert.Equal(dialogs, AlertDialog.Shown.Count);

            // 2400 is 320 / 2720 ≈ 11.76 percent, 1.76 points over the threshold. Against the
            // stored 2460 it would be only about 2.4 percent.
            Type(OldArrow(0), "2400");
            Assert.Equal("Dimension change threshold was exceeded by " + 1.76.ToString("0.00") + "%", AlertDialog.Shown.Last().Message);
        }

        [Fact]
        public void Step13_TheOldScreensAutoSwitchTurnsTheTransomFixed()
        {
            ShowOld();
            var transom = Door.DimensionCoordinates.Single(c => c.Orientation == 2 && c.PartialNo == 2);
            var width = Door.DimensionCoordinates.Single(c => c.Orientation == 1);
            var layout = View<FrameLayout>(Resource.Id.layoutPositionDim);
            OldArrow(1).dimText.RequestFocus();
            // With the door part focused, the transom's switch (coordinate ID + 4000) shows, and
            // the width's switch stays hidden.
            Assert.Equal(ViewStates.Visible, layout.FindViewById<TextView>(transom.ID + 4000).Visibility);
            Assert.Equal(ViewStates.Gone, layout.FindViewById<TextView>(width.ID + 4000).Visibility);

            // The switch makes the transom fixed at 421.3. A door part of 2000 then gives 2421.3,
            // not 2720, and is refused.
            layout.FindViewById<TextView>(transom.ID + 4000).PerformClick();
            Type(OldArrow(1), "2000");

            Assert.False(Dims.Single(d => d.PartialNo == 2).IsAutoCalced);
            Assert.Equal("Values are incorrect!", Toast.Shown.Last().Text);
        }

        static void Touch(MotionEventActions action, long time, float x, float y)
        {
            // All events share down time 0, and the caller sets each event time. They go to the
            // outer frame, while the pan shows in the inner layout's translation.
            View<FrameLayout>(Resource.Id.framePositionDim).DispatchTouchEvent(MotionEvent.Obtain(0, time, action, x, y, MetaState.None));
        }

        [Fact]
        public void Step14_TheOldScreensDrawingPansAndADoubleTapPutsItBack()
        {
            ShowOld();
            var layout = View<FrameLayout>(Resource.Id.layoutPositionDim);
            // A drag from (500, 500) to (400, 450) moves the drawing by (−100, −50).
            Touch(MotionEventActions.Down, 0, 500, 500);
            Touch(MotionEventActions.Move, 50, 400, 450);
            Touch(MotionEventActions.Up, 100, 400, 450);
            Assert.Equal(new[] { -100f, -50f }, new[] { layout.TranslationX, layout.TranslationY });

            // A tap, then a second down 150 ms after its up, makes a double tap, which puts the
            // translation back to 0.
            Touch(MotionEventActions.Down, 1000, 400, 450);
            Touch(MotionEventActions.Up, 1050, 400, 450);
            Touch(MotionEventActions.Down, 1200, 400, 450);
            Assert.Equal(new[] { 0f, 0f }, new[] { layout.TranslationX, layout.TranslationY });
        }

        /// <summary>The door's vertical parts, as an import of a door with transom would give them.</summary>
        static void AddDoorAndTransomParts(Position door)
        {
            // On the drawing, the door part spans Y 104–544 and the transom Y 0–104, both at X
            // −10. Only the transom is marked to be filled automatically.
            door.DimensionCoordinates.AddNewEntry(new DimensionCoordinate { Orientation = 2, PartialNo = 1, X0 = -10, X1 = -10, Y0 = 104, Y1 = 544, DefaultValue = "2200" });
            door.DimensionCoordinates.AddNewEntry(new DimensionCoordinate { Orientation = 2, PartialNo = 2, X0 = -10, X1 = -10, Y0 = 0, Y1 = 104, DefaultValue = "520", IsAutomaticFilled = true });
            door.DimensionCoordinates.Save();
            foreach (var instance in door.Instances)
            {
                // Each instance's dimensions are rebuilt from the coordinates so they include the
                // new parts. The transom is then flagged as auto-calculated and the result saved.
                instance.PositionDimensions.ClearAllEntries();
                instance.PositionDimensions.GenerateNewPositionDimensions(instance, door.DimensionCoordinates);
                instance.PositionDimensions.Single(d => d.PartialNo == 2).IsAutoCalced = true;
                instance.PositionDimensions.Save();
            }
        }
    }
}
