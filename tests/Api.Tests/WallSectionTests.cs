/*
 * Tests the wall-section measuring logic against an instance freshly imported through
 * TestSetup.CurrentInstance, since xUnit constructs the class anew for each test. The constructor
 * wraps the instance's wall sections in a WallSectionsLogic fed by a fake meter, then takes the
 * per-section logics for orientation 1 (front) and 2 (back). Tests set values by location ID and
 * check the auto-calculated parts, the error and warning events, switching between meter-level
 * positions, and how meter readings are routed to a section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Xunit;
using static Api.Tests.TestSetup;

namespace Api.Tests
{
    public class WallSectionTests
    {
        /// <summary>
        /// Stands in for the Bluetooth device. Measure raises the reading event directly, as a
        /// device callback would, and it would throw with no subscriber, so every meter here is
        /// first passed to a WallSectionsLogic.
        /// </summary>
        class Meter : IBluetoothLE
        {
            public bool IsSupported { get; set; }
            public void Init() { }
            public void Connect() { }
            public void Disconnect() { }
            public void Dispose() { }
            public event Action<float, float> OnReceiveMeasurement;
            public event Action<bool> OnConnectionStateChanged;

            public void Measure(float value, float inclination)
            {
                OnReceiveMeasurement(value, inclination);
            }
        }

        readonly Meter meter = new Meter();
        readonly WallSectionsLogic logics;
        readonly WallSectionLogic front, back;

        public WallSectionTests()
        {
            var instance = CurrentInstance();
            logics = new WallSectionsLogic(meter);
            logics.SetWallSections(instance.WallSections);
            front = logics.GetLogicForSection(instance.WallSections.Single(w => w.Orientation == 1));
            back = logics.GetLogicForSection(instance.WallSections.Single(w => w.Orientation == 2));
        }

        /// <summary>
        /// Single throws unless exactly one measure of the section has this location ID.
        /// </summary>
        static WallSectionMeasure M(WallSectionLogic logic, string id)
        {
            return logic.WallSection.Details.Single(d => d.LocationID == id);
        }

        [Fact]
        public void MissingPartIsFilledInAndContradictionsAndShortTotalsAreReported()
        {
            // error starts as null so that Assert.False(error) proves OnError actually fired with
            // false, because a null bool? fails that assertion.
            bool? error = null;
            string warning = null;
            front.OnError += e => error = e;
            front.OnWarning += w => warning = w;

            // Worked example: total A 2000 minus parts B 800 and C 700 leaves 500 for D, which is
            // filled in and marked as auto-calculated.
            front.SetValue("2000", M(front, "A"));
            front.SetValue("800", M(front, "B"));
            front.SetValue("700", M(front, "C"));
            Assert.Equal("500", M(front, "D").Value);
            Assert.True(M(front, "D").IsAutoCalced);
            Assert.False(error);
            Assert.Null(warning);

            // With C at 1600, the parts B 800 and C 1600 already exceed A 2000, so no D fits:
            // error turns true and D shows "?".
            front.SetValue("1600", M(front, "C"));
            Assert.True(error);
            Assert.Equal("?", M(front, "D").Value);

            // The 200 in the warning is the element width 1200 from CurrentInstance minus the new
            // total 1000.
            front.SetValue("1000", M(front, "A"));
            Assert.Equal("Das Gesamtmaß unterschreitet das Elementmaß um 200", warning);
        }

        [Fact]
        public void OnlyOrientationTwoStartsInMeterLevel()
        {
            // The back section has orientation 2. For front, the selection and the provider
            // default are cleared before a new logic is built, so nothing else can make it start
            // in meter level.
            Assert.True(back.WallSection.IsMeterLevel);
            ProjectsProvider.Instance.DefaultWallSectionTypeForWindow = null;
            front.WallSection.SelectedWallSection = -1;
            Assert.False(new WallSectionLogic(front.WallSection).WallSection.IsMeterLevel);
        }

        [Fact]
        public void MeterLevelPositionsComputeTheirOwnWholeAndKeepTheirValues()
        {
            // In meter level the whole is derived from the parts: C 1000 plus D 1100 gives A 2100.
            back.SetValue("1000", M(back, "C"));
            back.SetValue("1100", M(back, "D"));
            Assert.Equal("2100", M(back, "A").Value);
            Assert.True(back.WallSection.IsMeterLevelMeasureComplete());

            // Switching to Top changes the image suffix and starts with empty values. There, A
            // 1200 and C 300 yield D 1500. Switching back to Middle restores 2100 and 1000, so
            // each position keeps its own values.
            back.ChangeMLPosition(IndicatorState.Top);
            Assert.EndsWith("_Top", back.WallSection.WallSectionImageName);
            Assert.Equal("?", M(back, "A").Value);
            back.SetValue("1200", M(back, "A"));
            back.SetValue("300", M(back, "C"));
            Assert.Equal("1500", M(back, "D").Value);

            back.ChangeMLPosition(IndicatorState.Middle);
            Assert.Equal("2100", M(back, "A").Value);
            Assert.Equal("1000", M(back, "C").Value);
        }

        [Fact]
        public void ReadingsGoToTheSectionTheMeterPointsAt()
        {
            var received = new List<int>();
            logics.OnMeasureReceived += received.Add;
            // RemoveML clears meter level, so the back section takes readings the same way front
            // does; received records the index of each section that got a value.
            logics.RemoveML();
            Assert.False(back.WallSection.IsMeterLevel);

            // Readings come in pairs: a distance, then a zero-length reading with an inclination.
            // Inclinations 0.3 and 3 send the value to front A, while 1.2 and -1.2 send it to back
            // A.
            meter.Measure(1500, 0.3f);
            meter.Measure(0, 0.3f);
            Assert.Equal("1500", M(front, "A").Value);
            meter.Measure(900, 0);
            meter.Measure(0, 3f);
            Assert.Equal("900", M(front, "A").Value);
            meter.Measure(2100, 0);
            meter.Measure(0, 1.2f);
            Assert.Equal("2100", M(back, "A").Value);
            meter.Measure(1800, 0);
            meter.Measure(0, -1.2f);
            Assert.Equal("1800", M(back, "A").Value);

            // Indexes into WallSectionLogics, one per routed pair: two for front, then two for
            // back.
            int f = logics.WallSectionLogics.IndexOf(front), b = logics.WallSectionLogics.IndexOf(back);
            Assert.Equal(new[] { f, f, b, b }, received);
        }

        [Fact]
        public void AReadingBeforeTheSectionsAreSetIsIgnored()
        {
            // These sections are never set on this logic; the test passes as long as the reading
            // does not throw.
            var early = new Meter();
            new WallSectionsLogic(early);
            early.Measure(1500, 0.3f);
        }
    }
}
