/*
 * Drives the laser meter through the app in one shared installation: the first step picks one of
 * two switched-on simulated meters from the device list, and the later steps open the
 * site-dimensions tab for the first position's first instance and measure into it. The steps share
 * static state: the data directory, the Meter field, the Bluetooth adapter and every value earlier
 * steps stored. Each step therefore relies on the ones before it, and the orderer attribute runs
 * them by name. A step's expected values often come from an earlier step, such as the 2400 in A
 * that Step6 still expects from Step4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Views;
using Android.Widget;
using Nordator.Mobile.Components;
using Resource = Nordator.Mobile.SmartMeasure.Droid.Resource;
using ColorProvider = Nordator.Mobile.Components.Droid.ColorProvider;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace LaserMeter.Tests
{
    /// <summary>
    /// The laser meter with the demo project's first instance, step by step in one installation
    /// (steps run in the order of their names): the stand-in's simulated meter is chosen from the
    /// main screen's menu and measures into the site-dimensions tab.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "LaserMeter.Tests")]
    public class LaserMeterTests
    {
        /// <summary>
        /// A fresh GUID in the directory name gives each run a data directory that no earlier run
        /// has used.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-laser-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Meter is the only meter the steps measure with, and Step2 switches it off and on again.
        /// </summary>
        static readonly SimulatedMeter Meter = SimulatedMeter.SwitchOn("00:11:22:AA:BB:02", "Laser 2");

        /// <summary>
        /// Runs before the first step: it initialises the host on DataDir, enables a default
        /// adapter and switches on a second meter, so the device list has two entries.
        /// </summary>
        static LaserMeterTests()
        {
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
            BluetoothAdapter.DefaultAdapter = new BluetoothAdapter { IsEnabled = true };
            // This meter is kept in no field, so it only fills the device list.
            SimulatedMeter.SwitchOn("00:11:22:AA:BB:01", "Laser 1");
        }

        /// <summary>
        /// The fragment is looked up by tag on every use, so after a tab switch or the replacement
        /// in Step7 it yields the fragment registered under that tag at that moment.
        /// </summary>
        static TSDFragment Tab { get { return Host.Current.FragmentManager.FindFragmentByTag<TSDFragment>("TabSiteDimensionsFragment"); } }

        /// <summary>
        /// Page 0 holds sections A and B, and page 1 is the meter-level section that Step4 and
        /// Step5 use.
        /// </summary>
        static SectionLayout Page(int index) { return (SectionLayout)Tab.WallSectionsLayout.GetChildAt(index); }

        /// <summary>
        /// Single throws if the section has no detail for the location, or has more than one.
        /// </summary>
        static string Value(int page, string location) { return Page(page).WallSection.Details.Single(d => d.LocationID == location).Value; }

        /// <summary>The arrows follow the section's coordinates without the deep measures.</summary>
        static SectionArrowView Arrow(int page, string location)
        {
            // Arrows and coordinates are paired by index: with coordinates A, a deep measure and
            // B, B is at index 1 of the filtered list and so takes the second arrow child.
            var coords = Page(page).WallSectionLogic.MeasureCoords.Keys.Where(c => !c.IsDeepMeasure).ToList();
            var arrows = Enumerable.Range(0, Page(page).ChildCount).Select(Page(page).GetChildAt).OfType<SectionArrowView>().ToList();
            // If the location is missing, FindIndex returns -1 and the indexer throws.
            return arrows[coords.FindIndex(c => c.LocationIdentifier == location)];
        }

        /// <summary>
        /// The expected line colours of an arrow: red while a meter is connected, light blue while
        /// none is.
        /// </summary>
        static readonly Android.Graphics.Color Connected = ColorProvider.FromRGB(OrgaColors.Red), NotConnected = ColorProvider.FromRGB(OrgaColors.LightBlue);

        /// <summary>Leaves the site-dimensions tab for the first one and comes back.</summary>
        static void ReopenTab()
        {
            // Switching to tab 0 and back to tab 1 loads the site-dimensions tab again, so callers
            // check the state a freshly opened tab shows.
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(0));
            Host.RunPending();
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(1));
            Host.RunPending();
        }

        /// <summary>
        /// RunPending follows the reading, so the assertions see where the reading went.
        /// </summary>
        static void Measure(float distanceMm, float inclinationRad)
        {
            Meter.Measure(distanceMm, inclinationRad);
            Host.RunPending();
        }

        [Fact]
        public void Step1_AMeterIsChosenFromTheDeviceList()
        {
            // This step starts the app with the demo project, so every later step and fragment
            // lookup depends on it running first.
            SmartMeasure.Tests.AppTestHost.StartWithDemo();

            Assert.True(Host.Current.SelectMenuItem(Resource.Id.action_measure_device));
            Host.RunPending();
            var list = Host.Current.FindViewById<ListView>(Resource.Id.listBtDevices);
            var names = Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.textBtDeviceName).Text).ToList();
            // The names are sorted before comparing, because the list order is not what is
            // checked, and the chosen row is found by its name.
            Assert.Equal(new[] { "Laser 1", "Laser 2" }, names.OrderBy(n => n));
            int chosen = names.IndexOf("Laser 2");
            list.PerformItemClick(list.GetChildAt(chosen), chosen, chosen);
            Host.RunPending();

            // After the choice the main screen is current again, and the settings hold the chosen
            // meter's address and name.
            Assert.IsType<MainActivity>(Host.Current);
            Assert.Equal("00:11:22:AA:BB:02", SettingsProvider.Instance.MeasureDeviceAddr);
            Assert.Equal("Laser 2", SettingsProvider.Instance.MeasureDevice);
            Host.Current.SelectMenuItem(Resource.Id.action_measure_device);
            Host.RunPending();
            list = Host.Current.FindViewById<ListView>(Resource.Id.listBtDevices);
            // Reopening the list shows only the chosen row checked; 1 - chosen picks the other row
            // and works only because the list has exactly two rows.
            Assert.True(list.GetChildAt(chosen).FindViewById<CheckBox>(Resource.Id.imageCheckBox).Checked);
            Assert.False(list.GetChildAt(1 - chosen).FindViewById<CheckBox>(Resource.Id.imageCheckBox).Checked);
            // Closing the list leaves the main screen for the next step.
            Host.Current.OnBackPressed();
            Host.RunPending();
        }

        [Fact]
        public void Step2_TheArrowsShowTheConnectionState()
        {
            var list = Host.Current.FindViewById<ExpandableListView>(Resource.Id.expListPositions);
            list.PerformItemClick(list.GetChildAt(1), 1, 0);   // the first position's first instance
            Host.RunPending();
            // Tab 1 is the site-dimensions tab; arrow A on page 0 is red while Meter is switched
            // on.
            Host.Current.ActionBar.SelectTab(Host.Current.ActionBar.GetTabAt(1));
            Host.RunPending();
            Assert.Equal(Connected, Arrow(0, "A").LineColor);

            // Switching the meter off turns the arrow light blue without reopening the tab.
            Meter.SwitchOff();
            Host.RunPending();
            Assert.Equal(NotConnected, Arrow(0, "A").LineColor);

            // The meter is switched on again with the same address and name; the red colour is
            // checked only after the tab is reopened.
            SimulatedMeter.SwitchOn(Meter.Address, Meter.Name);
            ReopenTab();
            Assert.Equal(Connected, Arrow(0, "A").LineColor);
        }

        [Fact]
        public void Step3_AMeasurementArrivesInTheOpenCalculatorOnAGermanDevice()
        {
            // The culture is changed for this step only, and is kept so it can be restored.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE groups thousands with a dot and uses a comma for decimals, so the expected
            // "1234" checks that neither appears in the shown value.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Clicking arrow B opens the calculator as the last showing popup, and the reading
                // below goes into it rather than into a section.
                Assert.True(Arrow(0, "B").PerformClick());
                var calculator = PopupWindow.Showing.Last().ContentView;
                Measure(1234.4f, 0.1f);     // arrives in whole millimetres (BluetoothLEAndroid rounds it)
                Assert.Equal("1234", calculator.FindViewById<TextView>(Resource.Id.textValue).Text);
                // OK writes the calculator's value into B of page 0.
                calculator.FindViewById<Button>(Resource.Id.btnOK).PerformClick();
                Host.RunPending();

                Assert.Equal("1234", Value(0, "B"));
            }
            finally
            {
                // Restored in finally, so later steps run under the original culture even when an
                // assertion fails.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Step4_WithoutAnOpenCalculatorTheDirectionChoosesTheSection()
        {
            // With no calculator open, the inclination picks the target: 0.1 rad and 3.0 rad,
            // about π, both write A on page 0, so 2400 overwrites 2500.
            Measure(2500, 0.1f);     // front
            Assert.Equal("2500", Value(0, "A"));
            Measure(2400, 3.0f);     // back
            Assert.Equal("2400", Value(0, "A"));

            // Page 1 is at meter level, so 1.2 rad switches CurrentSection to 1 and writes C, and
            // -1.2 rad writes D.
            Assert.True(Page(1).WallSection.IsMeterLevel);   // in the middle: up and down are the parts above and below it
            Measure(1100, 1.2f);     // up
            Assert.Equal(1, Tab.WallSectionsLayout.CurrentSection);
            Assert.Equal("1100", Value(1, "C"));
            Measure(900, -1.2f);     // down
            Assert.Equal("900", Value(1, "D"));
        }

        [Fact]
        public void Step5_WithTheLevelAtTheBottomTwoReadingsUpFillBothParts()
        {
            var page = Page(1);
            // The drag starts one pixel below the level indicator's translation, moves 200 up and
            // lifts at y 100, all at x 500, which leaves the indicator at the bottom.
            float y = page.measureLevelView.TranslationY + 1;
            foreach (var touch in new[] { Tuple.Create(MotionEventActions.Down, y), Tuple.Create(MotionEventActions.Move, y - 200), Tuple.Create(MotionEventActions.Up, 100f) })
                page.DispatchTouchEvent(MotionEvent.Obtain(0, 0, touch.Item1, 500, touch.Item2, MetaState.None));
            Assert.Equal(IndicatorState.Bottom, page.WallSection.IndicatorState);

            // With the level at the bottom, the first upward reading is held: a toast asks for the
            // next one and C stays "?".
            Measure(2100, 1.2f);
            Assert.Equal("Waiting for next measurement...", Toast.Shown.Last().Text);
            Assert.Equal("?", Value(1, "C"));
            Measure(1000, 1.2f);

            // The second reading completes both parts: C takes the first reading, 2100, D the
            // second, 1000, and A their difference, 2100 - 1000 = 1100.
            Assert.Equal("2100", Value(1, "C"));
            Assert.Equal("1000", Value(1, "D"));
            Assert.Equal("1100", Value(1, "A"));
        }

        [Fact]
        public void Step6_BluetoothOffOrNoBluetoothDoesNotCrash()
        {
            // With the adapter disabled, the arrow turns light blue and the 3000 reading is not
            // stored, so A keeps 2400 from Step4, even after the tab is reopened.
            BluetoothAdapter.DefaultAdapter.IsEnabled = false;
            Host.RunPending();
            Assert.Equal(NotConnected, Arrow(0, "A").LineColor);
            Measure(3000, 0.1f);
            ReopenTab();
            Assert.Equal(NotConnected, Arrow(0, "A").LineColor);
            Assert.Equal("2400", Value(0, "A"));

            // With Bluetooth disabled, the device list opens with no rows.
            Host.Current.SelectMenuItem(Resource.Id.action_measure_device);
            Host.RunPending();
            Assert.Equal(0, Host.Current.FindViewById<ListView>(Resource.Id.listBtDevices).ChildCount);
            Host.Current.OnBackPressed();
            Host.RunPending();

            // A null default adapter must still let the tab reopen, with the arrow light blue.
            BluetoothAdapter.DefaultAdapter = null;
            ReopenTab();
            Assert.Equal(NotConnected, Arrow(0, "A").LineColor);
        }

        [Fact]
        public void Step7_TheOlderScreenConnectsTheMeterAndTakesAReading()
        {
            // Bluetooth is enabled again, and a TabSiteDimensionsFragment replaces the main frame
            // under the same tag that Tab looks up.
            BluetoothAdapter.DefaultAdapter = new BluetoothAdapter { IsEnabled = true };
            Host.Current.FragmentManager.BeginTransaction().Replace(Resource.Id.frameMain, new TabSiteDimensionsFragment(), "TabSiteDimensionsFragment").Commit();
            Host.RunPending();
            Measure(1800, 0.1f);

            // The result is read from the current instance's data rather than from views: the wall
            // section with orientation 1 must hold 1800 in A.
            var section = ProjectsProvider.Instance.GetCurrentInstance().WallSections.Single(w => w.Orientation == 1);
            Assert.Equal("1800", section.Details.Single(d => d.LocationID == "A").Value);
        }
    }
}
