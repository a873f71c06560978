/*
 * Walks the app through one installation kept in a temp data directory. The static constructor
 * initialises the test host there once, and each step builds on the state the steps before it
 * leave behind. Host starts and stops activities, exposes the current one and runs pending work
 * until a condition holds. StoredProject reads a project back through a fresh Projects list, so it
 * reflects the database rather than objects held in memory. The last step checks a restart in a
 * separate AppDomain, because this process's data classes keep the old database connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Widget;
using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Nordator.Mobile.SmartMeasure.Shared;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace App.Tests
{
    /// <summary>
    /// The app's life in one installation, step by step (the data classes keep the file system and
    /// the database in static fields, so one process holds one installation): the steps run in the
    /// order of their names.
    /// </summary>
    [TestCaseOrderer("SmartMeasure.Tests.ByName", "App.Tests")]
    public class AppStartTests
    {
        /// <summary>
        /// A fresh directory per run makes Step1 a genuine first start.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetTempPath(), "smartmeasure-app-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The demo project from the setup screen is expected under this GUID in Step2 and again
        /// after the restore in Step6; Step5's extraction activity produces a project with a
        /// different GUID.
        /// </summary>
        const string DemoGuid = "{B0AC5B90-4305-4CFD-AD87-4863C96AC228}";

        static AppStartTests()
        {
            // Runs once per process, before any step, so every step shares this data directory.
            SmartMeasure.Tests.AppTestHost.Init(DataDir);
        }

        /// <summary>
        /// Looks the view up in whichever activity is current at the time of the call.
        /// </summary>
        static T View<T>(int id) where T : Android.Views.View { return Host.Current.FindViewById<T>(id); }

        static Project StoredProject(string guid)
        {
            var stored = new Projects();
            stored.LoadMainList();
            // Single fails unless exactly one stored project has the GUID; Positions.Load fills
            // the positions before callers index into them.
            var project = stored.Single(p => p.GUID == guid);
            project.Positions.Load();
            return project;
        }

        [Fact]
        public void Step1_FirstStartOpensSetup()
        {
            // With no settings stored yet, the main activity hands over to setup and leaves no
            // other activity running.
            Host.Start<MainActivity>();

            Assert.IsType<SetupActivity>(Host.Current);
            Assert.Single(Host.Activities);
        }

        [Fact]
        public void Step2_SetupWithInchAndDemoCreatesTheDemoProjectThenShowsMain()
        {
            // Chooses imperial units, the demo project and the feedback option (checked below
            // through Insights), then confirms.
            View<RadioButton>(Resource.Id.radioImperial).PerformClick();
            View<CheckBox>(Resource.Id.checkBoxCreateDemo).PerformClick();
            View<CheckBox>(Resource.Id.checkBoxSendFeedback).PerformClick();
            View<Button>(Resource.Id.OkButton).PerformClick();
            // Demo creation runs as pending work, so the host keeps running it until MainActivity
            // is current.
            Host.RunUntil(() => Host.Current is MainActivity);

            Assert.Equal(DimensionUnit.Inch, SettingsProvider.Instance.MeasurementSystem);
            Assert.True(Xamarin.Insights.IsInitialized);
            Assert.Equal("Nordator Sample Project", View<TextView>(Resource.Id.ProjectName).Text);
            var demo = StoredProject(DemoGuid);
            Assert.Equal("Nordator Sample Project", demo.Name);
            // Step6 expects all 14 positions of the restored sample to have a drawing.
            Assert.True(demo.Positions.Count >= 14);
            var first = demo.Positions[0].Instances[0];
            Assert.Equal("00000000-0000-0000-0000-000000000070", first.LocationPictureGUID);
            // Checks the first instance's location picture and its rectangle stored within that
            // picture.
            Assert.Equal(new[] { 1337f, 591f, 315f, 414f }, new[] { first.Left, first.Top, first.WidthInPicture, first.HeightInPicture });
        }

        [Fact]
        public void Step3_SecondStartGoesStraightToMainWithTheUnitKept()
        {
            // Stopping and starting again simulates a second launch that has the settings from
            // Step2 stored.
            Host.Stop();
            Host.Start<MainActivity>();

            Assert.IsType<MainActivity>(Assert.Single(Host.Activities));
            Assert.Equal(DimensionUnit.Inch, SettingsProvider.Instance.MeasurementSystem);
        }

        [Fact]
        public void Step4_SetupWithMetricAndNoDemoShowsMain()
        {
            // The project count is taken before setup so that a metric setup without the demo can
            // be shown to add no project.
            int projects = new Projects().Count;
            Host.Current.StartActivity(typeof(SetupActivity));
            // Runs pending work so that SetupActivity is current before its views are looked up.
            Host.RunPending();
            View<RadioButton>(Resource.Id.radioMetric).PerformClick();
            View<Button>(Resource.Id.OkButton).PerformClick();
            Host.RunPending();

            Assert.IsType<MainActivity>(Host.Current);
            Assert.Equal(DimensionUnit.Metric, SettingsProvider.Instance.MeasurementSystem);
            Assert.Equal(projects, new Projects().Count);
        }

        [Fact]
        public void Step5_ExtractDemoProjectActivityCreatesTheDemoProjectThenOpensMain()
        {
            var main = Host.Current;
            main.StartActivity(typeof(ExtractDemoProjectActivity));
            // Waits for a new MainActivity, not the one that launched the extraction.
            Host.RunUntil(() => Host.Current is MainActivity && Host.Current != main);

            var demo = StoredProject("{945F8941-7996-4D0B-B9AB-0795A96CE60D}");
            Assert.Equal("Nordator Sample Project", demo.Name);
            // The first position's main drawing is expected in its PositionPicture folder, named
            // by the position GUID.
            Assert.True(File.Exists(Path.Combine(demo.Positions[0].Folder, "PositionPicture", demo.Positions[0].GUID + "_main.png")));
            Assert.DoesNotContain(Host.Activities, a => a is ExtractDemoProjectActivity);
        }

        [Fact]
        public void Step6_RestoringTheSampleReplacesProjectsAndDatabase()
        {
            // The files subfolder of DataDir holds the Projects folder and the database.
            var files = Path.Combine(DataDir, "files");
            Assert.True(Directory.Exists(Path.Combine(files, "Projects")));

            DemoProjectManager.ExtractDemoProject(true);

            // After the restore no Sample.zip is left in files, and the database must be
            // byte-identical to the Nordator.sqlite entry in Data/Sample.zip.
            Assert.False(File.Exists(Path.Combine(files, "Sample.zip")));
            using (var sample = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine("Data", "Sample.zip")))
            using (var db = new MemoryStream())
            {
                sample.GetInputStream(sample.GetEntry("Nordator.sqlite")).CopyTo(db);
                Assert.Equal(db.ToArray(), File.ReadAllBytes(Path.Combine(files, "Nordator.sqlite")));
            }
            // The next start, as a new process (this one's data classes keep the old connection):
            // the sample alone, each position with its drawing.
            var domain = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
            // NextStart derives from MarshalByRefObject, so Run executes inside the new domain
            // with fresh statics while using the same DataDir.
            var next = (NextStart)domain.CreateInstanceAndUnwrap(typeof(NextStart).Assembly.FullName, typeof(NextStart).FullName);
            // Only the demo project is listed, so the restore has replaced the projects from Step2
            // and Step5, and all 14 of its positions have a main drawing.
            Assert.Equal(new[] { "Nordator Sample Project", DemoGuid + ": 14/14" }, next.Run(DataDir));
            // Unloading the domain discards its statics, including its database connection.
            AppDomain.Unload(domain);
        }

        public class NextStart : MarshalByRefObject
        {
            /// <summary>Starts the app; returns the project shown, then each stored project's positions with a drawing/all.</summary>
            public string[] Run(string dataDir)
            {
                SmartMeasure.Tests.AppTestHost.Init(dataDir);
                Host.Start<MainActivity>();
                var lines = new List<string> { Host.Current.FindViewById<TextView>(Resource.Id.ProjectName).Text };
                var stored = new Projects();
                stored.LoadMainList();
                foreach (var project in stored)
                {
                    project.Positions.Load();
                    // Each line reads GUID, then the number of positions whose main image file
                    // exists, then the total number of positions.
                    lines.Add(project.GUID + ": " + project.Positions.Count(p => File.Exists(p.ImageFileMain)) + "/" + project.Positions.Count);
                }
                return lines.ToArray();
            }
        }
    }
}
