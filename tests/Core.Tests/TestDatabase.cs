using System;
using System.IO;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// The data lists keep the file system and the connection in static fields on first use, so
    /// one folder and one database serve the whole test run, set up as the app's start does.
    /// </summary>
    static class TestDatabase
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "smartmeasure-core-" + Guid.NewGuid().ToString("N"));

        static TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            DependencyFactory.Instance.Register<IFileSystem>(new LocalFileSystem(Folder));
            DatabaseConnection.Init(new SQLitePlatformAndroid(), Path.Combine(Folder, Nordator.Mobile.SmartMeasure.Data.PathProvider.GetDatabaseFileName()));
        }

        public static void Open()
        {
        }
    }
}
