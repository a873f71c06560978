// Compiled into each app-level test project; each project is one installation of the app, because
// the data classes keep the file system and the database connection in static fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Widget;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.SmartMeasure.Droid;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SmartMeasure.Tests
{
    /// <summary>
    /// Runs the steps of a test class in the order of their names.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }

    public static class AppTestHost
    {
        /// <summary>
        /// The host's part, as the start program does it: the app's resources (copied to the test
        /// output), the app's data folder, and the app's folder (the test output) as the current one.
        /// </summary>
        public static void Init(string dataDir)
        {
            Android.Content.Res.Resources.Designers.Add(typeof(Nordator.Mobile.SmartMeasure.Droid.Resource));
            Android.Content.Res.Resources.Directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            Host.DataDir = dataDir;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The first start as a user makes it: setup in metric units with the demo project (and
        /// feedback, where asked), until the main screen lists the positions.
        /// </summary>
        public static void StartWithDemo(bool sendFeedback = false)
        {
            Host.Start<MainActivity>();
            Host.Current.FindViewById<RadioButton>(Resource.Id.radioMetric).PerformClick();
            Host.Current.FindViewById<CheckBox>(Resource.Id.checkBoxCreateDemo).PerformClick();
            if (sendFeedback)
                Host.Current.FindViewById<CheckBox>(Resource.Id.checkBoxSendFeedback).PerformClick();
            Host.Current.FindViewById<Button>(Resource.Id.OkButton).PerformClick();
            Host.RunUntil(() => Host.Current is MainActivity && Host.Current.FindViewById<ExpandableListView>(Resource.Id.expListPositions) != null
                && Host.Current.FindViewById<ExpandableListView>(Resource.Id.expListPositions).ChildCount > 0);
        }

        /// <summary>The current project's positions as a restarted app reads them from the database.</summary>
        public static Positions StoredPositions()
        {
            var stored = new Projects();
            stored.LoadMainList();
            var project = stored.Single(p => p.ID == ProjectsProvider.Instance.ProjID);
            project.Positions.Load();
            return project.Positions;
        }
    }
}
