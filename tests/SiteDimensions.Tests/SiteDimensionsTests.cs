/*
 * Checks the site-dimensions tab of the demo project's first instance through ordered steps that
 * share one installation, with a fresh data folder set up in the static constructor. Step01 starts
 * the app with the demo, opens the instance and selects the second tab. The following steps act on
 * the TSDFragment found under the tab's tag, entering values through calculator popups, menus,
 * dialogs and touch drags, and read the results from the current instance's wall sections. From
 * Step08 on, Show replaces the tab container with a new TabSiteDimensionsFragment, and the steps
 * use its arrows, keyboard and view flipper. Arrows are matched to measure letters by their order
 * among the section's coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Resource = Nordator.Mobile.SmartMeasure.Droid.Resource;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace SiteDimensions.Tests
{
    /// <summary>
    /// The site-dimensions tab of the demo project's first instance, step by step in one
    /// installation (steps run in the order of their names): first TSDFragment as the main screen's
    /// tab shows it, then the older TabSiteDimensionsFragment in its place.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "SiteDimensions.Tests")]
    public class SiteDimensionsTests
    {
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-sd-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The fragment tag that Tab searches for; Show commits the older fragment under the same
        /// literal.
        /// </summary>
        const string Tag = "TabSiteDimensionsFragment";

        static SiteDimensionsTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        /// <summary>
        /// Null when no fragment of that type is registered under the tag.
        /// </summary>
        static TSDFragment Tab { get { return Host.Current.FragmentManager.FindFragmentByTag<TSDFragment>(Tag); } }

        /// <summary>
        /// One SectionLayout page per wall section, in layout order.
        /// </summary>
        static SectionLayout Page(int index) { return (SectionLayout)Tab.WallSectionsLayout.GetChildAt(index); }

        static Instance CurrentInstance { get { return ProjectsProvider.Instance.GetCurrentInstance(); } }

        static WallSectionMeasure Measure(SectionLayout page, string location)
        {
            // Single throws when the letter is absent or appears twice.
            return page.WallSection.Details.Single(d => d.LocationID == location);
        }

        /// <summary>The arrows follow the section's coordinates without the deep measures.</summary>
        static SectionArrowView Arrow(SectionLayout page, string location)
        {
            // Deep measures get no arrow, so the arrow index is the letter's position among the
            // remaining coordinates. With coordinates A, a deep one, then B, letter B takes the
            // second arrow. A letter that is not found gives index -1, and the lookup throws.
            var coords = page.WallSectionLogic.MeasureCoords.Keys.Where(c => !c.IsDeepMeasure).ToList();
            var arrows = Enumerable.Range(0, page.ChildCount).Select(page.GetChildAt).OfType<SectionArrowView>().ToList();
            return arrows[coords.FindIndex(c => c.LocationIdentifier == location)];
        }

        /// <summary>
        /// The characters usable in Enter and Keys; any other character throws
        /// KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<char, int> CalculatorKeys = new Dictionary<char, int>
        {
            { '0', Resource.Id.btn0 }, { '1', Resource.Id.btn1 }, { '2', Resource.Id.btn2 }, { '3', Resource.Id.btn3 },
            { '4', Resource.Id.btn4 }, { '5', Resource.Id.btn5 }, { '6', Resource.Id.btn6 }, { '7', Resource.Id.btn7 },
            { '8', Resource.Id.btn8 }, { '9', Resource.Id.btn9 }, { '*', Resource.Id.btnMultiply }, { '+', Resource.Id.btnPlus },
            { '=', Resource.Id.btnOK },
        };

        /// <summary>Taps the arrow and types the keys on the calculator popup ('=' is OK).</summary>
        static void Enter(SectionLayout page, string location, string keys)
        {
            // PerformClick returns true only when the arrow has a click listener, which here opens
            // the calculator.
            Assert.True(Arrow(page, location).PerformClick());
            Keys(keys);
        }

        static void Keys(string keys)
        {
            // The most recently shown popup is taken as the calculator.
            var calculator = PopupWindow.Showing.Last().ContentView;
            foreach (var key in keys)
                calculator.FindViewById<Button>(CalculatorKeys[key]).PerformClick();
            // Runs posted work so results appear before the assertions.
            Host.RunPending();
        }

        static void Drag(Android.Views.View view, params float[] ys)
        {
            for (int i = 0; i < ys.Length; i++)
            {
                // The first y gives Down, the last gives Up and those between give Move, all at x
                // 500 with times 100 apart. A single value sends only Down.
                var action = i == 0 ? MotionEventActions.Down : i == ys.Length - 1 ? MotionEventActions.Up : MotionEventActions.Move;
                view.DispatchTouchEvent(MotionEvent.Obtain(0, i * 100, action, 500, ys[i], MetaState.None));
            }
        }

        [Fact]
        public void Step01_TheTabShowsOnePagePerWallSection()
        {
            SmartMeasure.Tests.AppTestHost.StartWithDemo();
            var list = View<ExpandableListView>(Resource.Id.expListPositions);
            list.PerformItemClick(list.GetChildAt(1), 1, 0);   // the first position's first instance
            Host.RunPending();
            // The second tab holds the site dimensions.
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(1));
            Host.RunPending();

            Assert.Equal(2, Tab.WallSectionsLayout.ChildCount);
            Assert.Equal(2, View<LinearLayout>(Resource.Id.linearPagesIndicatorLayout).ChildCount);
            Assert.Equal("Horizontal/Window/Horizontal_01", Page(0).WallSectionLogic.Groups.ImageName);
            // Unset measures show "?" on all four arrows.
            Assert.Equal(new[] { "?", "?", "?", "?" }, new[] { "A", "B", "C", "D" }.Select(l => Arrow(Page(0), l).Text));

            var sections = Tab.WallSectionsLayout;
            // A leftward swipe from x 1500 to 300 moves to the second section and its indicator.
            sections.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 1500, 50, MetaState.None));
            sections.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 300, 50, MetaState.None));
            Host.RunPending();
            Assert.Equal(1, sections.CurrentSection);
            Assert.True(((PageIndicatorView)View<LinearLayout>(Resource.Id.linearPagesIndicatorLayout).GetChildAt(1)).IsSelected);
            Assert.Equal(0, Page(1).Left);
            // The swipe back is asserted without RunPending, so the section index must change
            // during the touch itself.
            sections.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 300, 50, MetaState.None));
            sections.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, 1500, 50, MetaState.None));
            Assert.Equal(0, sections.CurrentSection);
        }

        [Fact]
        public void Step02_DoorAndWindowTypesApplyToBothSections()
        {
            Host.Current.SelectMenuItem(Resource.Id.menu_door_wall_section);
            Host.RunPending();
            // Two door types are offered, and picking the second sets type 2 on every wall
            // section, not only the one shown.
            var thumbnails = Dialog.Shown.Last().FindViewById<LinearLayout>(Resource.Id.mainLayout);
            Assert.Equal(2, thumbnails.ChildCount);
            thumbnails.GetChildAt(1).PerformClick();
            Host.RunPending();

            Assert.All(CurrentInstance.WallSections, w => Assert.True(w.IsDoor && w.SelectedWallSection == 2));
            Assert.Equal("Horizontal/Door/Horizontal_02", Page(0).WallSectionLogic.Groups.ImageName);
            // The provider's default door type is the page's own WallSection object, not a copy.
            Assert.Same(Page(0).WallSection, ProjectsProvider.Instance.DefaultWallSectionTypeForDoor);

            Host.Current.SelectMenuItem(Resource.Id.menu_window_wall_section);
            Host.RunPending();
            thumbnails = Dialog.Shown.Last().FindViewById<LinearLayout>(Resource.Id.mainLayout);
            // There are three window types, and picking the first sets type 1 on every section.
            Assert.Equal(3, thumbnails.ChildCount);
            thumbnails.GetChildAt(0).PerformClick();
            Host.RunPending();

            Assert.All(CurrentInstance.WallSections, w => Assert.True(!w.IsDoor && w.SelectedWallSection == 1));
            Assert.Equal("Horizontal/Window/Horizontal_01", Page(0).WallSectionLogic.Groups.ImageName);
        }

        [Fact]
        public void Step03_TheCalculatorSetsValuesAndTheMissingPartIsComputed()
        {
            var page = Page(0);
            Enter(page, "A", "1000=");
            Enter(page, "B", "100=");
            // C is typed as 2*400 across two popup sessions; the result, 800, closes the popup.
            Enter(page, "C", "2*=");
            Assert.Single(PopupWindow.Showing);   // "2*" is no result: the calculator stays open
            Keys("400=");

            Assert.Empty(PopupWindow.Showing);
            Assert.Equal("800", Measure(page, "C").Value);
            // D is the missing part: 1000 − 100 − 800 = 100. It is marked as computed and is no
            // longer clickable.
            Assert.Equal("100", Measure(page, "D").Value);
            Assert.True(Measure(page, "D").IsAutoCalced);
            Assert.Equal("(Auto)", Arrow(page, "D").CommentText);
            Assert.False(Arrow(page, "D").Clickable);
        }

        [Fact]
        public void Step04_ATotalBelowTheElementSizeWarns()
        {
            // Counted first, so the assertion shows exactly one new warning.
            int shown = AlertDialog.Shown.Count;
            Enter(Page(0), "A", "800=");

            var warning = AlertDialog.Shown.Last();
            Assert.Equal(shown + 1, AlertDialog.Shown.Count);
            Assert.StartsWith("The total dimension is 50 less", warning.Message);
            // 800 is also less than the parts 100 + 800: the section shows its error mark.
            Assert.Equal(ViewStates.Visible, Page(0).statusIndicatorView.Visibility);
        }

        [Fact]
        public void Step05_TheMeterLevelMovesAndIsRemovedByDragging()
        {
            // The second page's section has a meter level in the middle state when this step
            // begins.
            var page = Page(1);
            Assert.True(page.WallSection.IsMeterLevel);
            Assert.Equal(IndicatorState.Middle, page.WallSection.IndicatorState);
            // One pixel below the marker's offset, so the Down lands on it.
            float y = page.measureLevelView.TranslationY + 1;

            Drag(page, y, y - 200, 100);

            Assert.Equal(IndicatorState.Bottom, page.WallSection.IndicatorState);
            Assert.Equal("Vertical/Window/Vertical_01_Bottom", page.WallSection.WallSectionImageName);

            y = page.measureLevelView.TranslationY + 1;
            // Dragging the marker above the page hides it and clears the meter level on every
            // section.
            Drag(page, y, -100, -300);

            Assert.Equal(ViewStates.Gone, page.measureLevelView.Visibility);
            Assert.All(CurrentInstance.WallSections, w => Assert.False(w.IsMeterLevel));
            Assert.Equal("Vertical/Window/Vertical_01", page.WallSectionLogic.Groups.ImageName);
        }

        [Fact]
        public void Step06_ResetEmptiesTheSections()
        {
            Host.Current.SelectMenuItem(Resource.Id.reset);
            // Confirms the reset through the dialog's positive button.
            AlertDialog.Shown.Last().GetButton((int)Android.Content.DialogButtonType.Positive).PerformClick();
            Host.RunPending();

            Assert.All(CurrentInstance.WallSections.SelectMany(w => w.Details), d => Assert.Equal("?", d.Value));
            Assert.Equal("?", Arrow(Page(0), "A").Text);
        }

        [Fact]
        public void Step07_ArticleInfoListsThePositionsArticles()
        {
            Host.Current.SelectMenuItem(Resource.Id.menu_info);
            Host.RunPending();

            var list = Dialog.Shown.Last().FindViewById<ExpandableListView>(Resource.Id.expArticlesInfo);
            // Each visible list row is read as a TextView.
            var texts = Enumerable.Range(0, list.ChildCount).Select(i => ((TextView)list.GetChildAt(i)).Text).ToArray();
            Assert.Equal(new[] { "Fenster", "70100-1" }, texts);
        }

        // The older screen (TabSiteDimensionsFragment) in the main screen's tab container, under the tab's tag.

        static FrameLayout OldPage { get { return (FrameLayout)View<ViewFlipper>(Resource.Id.view_flipper).CurrentView; } }

        /// <summary>
        /// Orientation 1 is the first page's section and 2 the second's; Single needs exactly one
        /// section per orientation.
        /// </summary>
        static WallSection Section(int orientation) { return ProjectsProvider.Instance.GetCurrentInstance().WallSections.Single(w => w.Orientation == orientation); }

        static WallSectionMeasure OldMeasure(string location) { return Section(1).Details.Single(d => d.LocationID == location); }

        /// <summary>The page's arrows in the order of its coordinates (A, B, C, D).</summary>
        static Nordator.Mobile.Components.Droid.WSArrowView Arrow(int index)
        {
            // Index 0 to 3 stands for A to D.
            return Enumerable.Range(0, OldPage.ChildCount).Select(OldPage.GetChildAt).OfType<Nordator.Mobile.Components.Droid.WSArrowView>().ElementAt(index);
        }

        static void Show()
        {
            // Each call commits a new fragment, so a step begins with fresh views built from the
            // current data.
            Host.Current.FragmentManager.BeginTransaction().Replace(Resource.Id.frameMain, new TabSiteDimensionsFragment(), "TabSiteDimensionsFragment").Commit();
            Host.RunPending();
        }

        /// <summary>Taps the arrow's field and types on the calculator keyboard ('O' is OK).</summary>
        static void Type(int arrow, string keys)
        {
            // Focusing the field brings up the calculator keyboard that PerformKey types on below.
            Arrow(arrow).dimText.RequestFocus();
            var keyboard = View<Android.InputMethodServices.KeyboardView>(Resource.Id.keyboardview);
            foreach (var key in keys)
                Assert.True(keyboard.PerformKey(key.ToString()));
            Host.RunPending();
        }

        static void Touch(Android.Views.View view, MotionEventActions action, long time, float x, float y)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, time, action, x, y, MetaState.None));
        }

        [Fact]
        public void Step08_KeyboardEntryWithTheMissingPartComputed()
        {
            Show();
            Type(0, "1000O");
            Type(1, "100O");
            // The asserted 800 equals 2*400, so '<' takes back the 4 typed before it.
            Type(2, "2*4<400O");

            Assert.Equal("800", OldMeasure("C").Value);
            Assert.Equal("100", OldMeasure("D").Value);
            Assert.True(OldMeasure("D").IsAutoCalced);
            Assert.Equal("(Auto)", Arrow(3).comText.Text);
            Assert.False(Arrow(3).dimText.Enabled);
            // The computed field is disabled and gives up focus.
            Assert.False(Arrow(3).IsFocused);
        }

        [Fact]
        public void Step09_InchEntryIsStoredInMm()
        {
            SettingsProvider.Instance.MeasureUnit = "inch";
            Show();
            // The stored B value is shown in inches.
            Assert.Equal("3 15/16\"", Arrow(1).dimText.Text);
            Arrow(1).dimText.PerformClick();
            Host.RunPending();
            var dialog = Dialog.Shown.Last();
            // A fraction without its denominator and a whole-inch value beyond an int are refused.
            foreach (var entry in new[] { new[] { "4", "1" }, new[] { "99999999999", "" } })
            {
                dialog.FindViewById<EditText>(Resource.Id.editNumber).Text = entry[0];
                dialog.FindViewById<EditText>(Resource.Id.editNumerator).Text = entry[1];
                dialog.FindViewById<EditText>(Resource.Id.editDenominator).Text = "";
                dialog.FindViewById<Button>(Resource.Id.btnInchDone).PerformClick();
                // Each refused entry shows the toast and keeps the dialog open.
                Assert.Equal("Invalid value!", Toast.Shown.Last().Text);
                Assert.True(dialog.IsShowing);
            }
            dialog.FindViewById<EditText>(Resource.Id.editNumber).Text = "4";
            dialog.FindViewById<EditText>(Resource.Id.editNumerator).Text = "1";
            // 4 1/2 inches is 4.5 × 25.4 = 114.3 mm, the value checked below.
            dialog.FindViewById<EditText>(Resource.Id.editDenominator).Text = "2";
            dialog.FindViewById<Button>(Resource.Id.btnInchDone).PerformClick();
            Host.RunPending();
            // Set back before the assertions so later steps read metric values even if an
            // assertion fails.
            SettingsProvider.Instance.MeasureUnit = "metric";

            Assert.False(dialog.IsShowing);
            Assert.Equal(114.3f, Globalization.floatParse(OldMeasure("B").Value), 3);
        }

        [Fact]
        public void Step10_MeterLevelSetByLongPressEditedAndRemoved()
        {
            Show();
            var flipper = View<ViewFlipper>(Resource.Id.view_flipper);
            // A swipe from x 1500 to 300 shows the flipper's second page.
            Touch(flipper, MotionEventActions.Down, 0, 1500, 500);
            Touch(flipper, MotionEventActions.Up, 200, 300, 500);
            Assert.Equal(1, flipper.DisplayedChild);

            // Down and Up at the same point 1300 ms apart, with a Move at 1200, make a long press
            // near the page's top. This sets a meter level on the second section in its top state.
            Touch(flipper, MotionEventActions.Down, 0, 500, 10);
            Touch(flipper, MotionEventActions.Move, 1200, 500, 10);
            Touch(flipper, MotionEventActions.Up, 1300, 500, 10);
            Host.RunPending();
            Assert.True(Section(2).IsMeterLevel);
            Assert.Equal(IndicatorState.Top, Section(2).IndicatorState);

            // The marker is the MeasureLevelView with id 997 on the current page.
            var marker = OldPage.FindViewById<MeasureLevelView>(997);
            // A tap without movement opens the value dialog.
            Touch(marker, MotionEventActions.Down, 0, 10, 100);
            Touch(marker, MotionEventActions.Up, 100, 10, 100);
            Host.RunPending();
            var dialog = Dialog.Shown.Last();
            dialog.FindViewById<EditText>(Resource.Id.editMeasureLevelValue).Text = "2.50";
            dialog.FindViewById<Button>(Resource.Id.btnMeasureLevelDone).PerformClick();
            Host.RunPending();
            Assert.Equal("2.50", Section(2).MeterValue);
            Assert.Equal("2.50 [m]", OldPage.FindViewById<MeasureLevelView>(997).measureLevelValue);

            // Looked up again after the dialog rather than reusing the earlier reference.
            marker = OldPage.FindViewById<MeasureLevelView>(997);
            Touch(marker, MotionEventActions.Down, 0, 300, 100);
            // Dragging the marker to y −900 removes it and clears the section's meter level.
            Touch(marker, MotionEventActions.Move, 100, 300, -900);
            Touch(marker, MotionEventActions.Up, 200, 300, -900);
            Host.RunPending();
            Assert.False(Section(2).IsMeterLevel);
            Assert.Null(OldPage.FindViewById<MeasureLevelView>(997));
        }

        [Fact]
        public void Step11_DoorTypeChosenInTheOlderScreensDialog()
        {
            // Seen from inside, the pages show the outside view mirrored along their own orientation.
            ProjectsProvider.Instance.GetCurrentPosition().InsideView = true;
            // Every section is marked as an outside view under an inside-view position.
            foreach (var w in CurrentInstance.WallSections)
                w.InnerView = false;
            Show();
            Host.Current.SelectMenuItem(Resource.Id.menu_door_wall_section);
            Host.RunPending();
            // The second door image sets door type 2 on both sections.
            Dialog.Shown.Last().FindViewById<ImageView>(Resource.Id.imageDoor2).PerformClick();
            Host.RunPending();

            Assert.All(new[] { Section(1), Section(2) }, w => Assert.True(w.IsDoor && w.SelectedWallSection == 2));
            Assert.Equal("Horizontal/Door/Horizontal_02", Section(1).WallSectionImageName);
            // The shown page has one arrow per detail of the second section.
            Assert.Equal(Section(2).Details.Count, Enumerable.Range(0, OldPage.ChildCount).Select(OldPage.GetChildAt).OfType<Nordator.Mobile.Components.Droid.WSArrowView>().Count());
            var otherPage = ((Android.Graphics.Drawables.BitmapDrawable)((ImageView)((FrameLayout)View<ViewFlipper>(Resource.Id.view_flipper).GetChildAt(1)).GetChildAt(0)).Drawable).Bitmap;
            Assert.True(otherPage.MirroredLeftRight && !otherPage.MirroredTopBottom);   // the other page by its own orientation (2)
        }

        [Fact]
        public void Step12_WithOnlyInsideViewSectionsBothScreensOpenAndTheirSectionTypeMenuDoesNothing()
        {
            // InsideView is true from Step11, so every section becomes an inside view.
            foreach (var w in CurrentInstance.WallSections)
                w.InnerView = ProjectsProvider.Instance.GetCurrentPosition().InsideView;
            // Selecting the first tab and then the second again rebuilds the tab's fragment from
            // this data.
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(0));
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(1));
            Host.RunPending();
            int dialogs = Dialog.Shown.Count;

            Host.Current.SelectMenuItem(Resource.Id.menu_door_wall_section);
            Host.RunPending();
            // With only inside-view sections, the tab shows no pages.
            Assert.Equal(0, Tab.WallSectionsLayout.ChildCount);
            Show();
            Host.Current.SelectMenuItem(Resource.Id.menu_window_wall_section);
            Host.RunPending();

            // Neither screen's type menu opened a dialog.
            Assert.Equal(dialogs, Dialog.Shown.Count);
        }
    }
}
