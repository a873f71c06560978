/*
 * Checks SettingsProvider against an in-memory preference store. Start builds a new provider over
 * the same Prefs each time, so each call acts as an app restart, and a value written through one
 * provider must be read back by the next.
 */
using System.Collections.Generic;
using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.API;
using Xunit;

namespace Api.Tests
{
    public class SettingsTests
    {
        class Prefs : ISettingsProvider
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            public string GetPreferenceValue(string name, string defaultVal)
            {
                object value;
                // Values keep the type they were set with; reading a name through the overload of
                // the other type throws InvalidCastException.
                return Values.TryGetValue(name, out value) ? (string)value : defaultVal;
            }

            public bool GetPreferenceValue(string name, bool defaultVal)
            {
                object value;
                return Values.TryGetValue(name, out value) ? (bool)value : defaultVal;
            }

            public void SetPreferenceValue(string name, string value) { Values[name] = value; }

            public void SetPreferenceValue(string name, bool value) { Values[name] = value; }
        }

        readonly Prefs prefs = new Prefs();

        SettingsProvider Start()
        {
            var settings = new SettingsProvider();
            settings.Init(prefs);
            return settings;
        }

        [Fact]
        public void UnitChosenAtSetupIsMeasuredInAfterARestart()
        {
            var settings = Start();
            Assert.Equal(DimensionUnit.Metric, settings.MeasurementSystem);
            settings.MeasureUnit = "inch";

            var restarted = Start();
            Assert.Equal("inch", restarted.MeasureUnit);
            Assert.Equal(DimensionUnit.Inch, restarted.MeasurementSystem);
            // Writing the raw preference behind the provider does not change MeasurementSystem on
            // the provider already running, as the next assert shows.
            prefs.Values["measureUnit"] = "imperial";
            Assert.Equal(DimensionUnit.Inch, restarted.MeasurementSystem);
            // Setting the system stores "metric" as the unit, which a restart reads back.
            restarted.MeasurementSystem = DimensionUnit.Metric;
            Assert.Equal("metric", Start().MeasureUnit);
            Assert.Equal(DimensionUnit.Metric, restarted.MeasurementSystem);
        }

        [Fact]
        public void DefaultsApplyUntilAValueIsStored()
        {
            var settings = Start();
            Assert.True(settings.DisplayProfileColours);
            Assert.False(settings.SendFeedback);
            Assert.Equal(ImageSizes.Small, settings.ImageSize);
            Assert.EndsWith("AppWebservice.asmx", settings.ServiceURL);

            settings.DisplayProfileColours = false;
            settings.ImgSize = "big";
            settings.DimensionChangeThreshold = 2.5f;
            Assert.False(Start().DisplayProfileColours);
            Assert.Equal(ImageSizes.Big, Start().ImageSize);
            Assert.Equal(2.5f, Start().DimensionChangeThreshold);
            // "Big" with a capital is not matched, so the size falls back to Small; only the
            // lower-case "big" gave Big.
            settings.ImgSize = "Big";
            Assert.Equal(ImageSizes.Small, settings.ImageSize);
            settings.ImageSize = ImageSizes.Medium;
            Assert.Equal(ImageSizes.Medium, Start().ImageSize);
        }
    }
}
