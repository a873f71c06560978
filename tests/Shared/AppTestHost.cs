// Compiled into each app-level test project; each project is one installation of the app, because
// the data classes keep the file system and the database connection in static fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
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
    }
}
