/*
 * Builds one temporary installation that every API test shares. The static constructor creates a
 * folder with a unique name and registers a local file system over it. It then opens the SQLite
 * database in that folder, installs a pass-through German translation source, and loads two
 * wall-section XML files from the output directory into ProjectsProvider. Export, Position and
 * Inst build export XML from strings, with instances nested inside positions and positions inside
 * a project. Import writes that XML under Downloads and imports it into the provider's shared
 * project list. CurrentInstance chains these helpers and makes the new instance the provider's
 * current one, so tests run one at a time because they all share these statics.
 */
using System;
using System.IO;
using System.Linq;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Translation;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using SQLite.Net.Platform.XamarinAndroid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Api.Tests
{
    /// <summary>
    /// One folder, database, translation and template set for the whole run, set up as the app's
    /// start does: the data classes keep the file system in static fields on first use.
    /// </summary>
    static class TestSetup
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each run gets its own folder and
        /// never opens an earlier run's database.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "smartmeasure-api-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Files is assigned once in the static constructor, and Import later uses it to create the
        /// Downloads folder relative to Folder.
        /// </summary>
        public static IFileSystem Files;

        static TestSetup()
        {
            // The folder must exist before the file system is rooted in it and the database file
            // is created there.
            Directory.CreateDirectory(Folder);
            Files = new LocalFileSystem(Folder);
            // This registration has to happen before any data class first runs, because those
            // classes keep the file system in static fields from their first use.
            DependencyFactory.Instance.Register<IFileSystem>(Files);
            DatabaseConnection.Init(new SQLitePlatformAndroid(), Path.Combine(Folder, PathProvider.GetDatabaseFileName()));
            // German returns every key unchanged, so translated messages in assertions read as
            // their German source text, such as the warning that WallSectionTests expects.
            GlobalTranslation.GetInstance(new German());
            // BaseDirectory is the test output folder, so both wall-section XML files have to be
            // copied next to the test assembly.
            var raw = AppDomain.CurrentDomain.BaseDirectory;
            ProjectsProvider.Instance.wsd = XmlInterface.ExtractWallSectionData(Path.Combine(raw, "wallSectionData.xml"));
            ProjectsProvider.Instance.wsdml = XmlInterface.ExtractWallSectionData(Path.Combine(raw, "wallSectionData_measureLevel.xml"));
        }

        /// <summary>
        /// The body is empty on purpose: calling Open only forces the static constructor to run
        /// before a test touches the data classes.
        /// </summary>
        public static void Open()
        {
        }

        class German : ILanguageSource
        {
            public string CurrentLanguageId { get { return "de_DE"; } }
            public string CurrentLanguageCode { get { return "de"; } }
            public string GetTranslationForKey(string key) { return key; }
        }

        /// <summary>
        /// A LogiKal export: one project with the given TPositionExport elements.
        /// </summary>
        public static string Export(string projectGuid, params string[] positions)
        {
            // The phase element is named "Phase 1", the same value that Position writes into its
            // Phase attribute.
            return "<Export><Project GUID=\"" + projectGuid + "\" Name=\"Site\"><TEELosInfo Guid=\"L1\" Name=\"Phase 1\" Tag=\"EG\"/>"
                + string.Concat(positions) + "</Project></Export>";
        }

        public static string Inst(string guid, string oldGuid = "")
        {
            return "<TPosInstance><GUID Value=\"" + guid + "\"/><OldGuid Value=\"" + oldGuid + "\"/></TPosInstance>";
        }

        public static string Position(string guid, string posNo, string width, params string[] instances)
        {
            // The width goes into the orientation-1 dimension, and the orientation-2 dimension is
            // fixed at 1400; the two mounting lines, one per orientation, match the two wall
            // sections that WallSectionTests looks up by orientation.
            return "<TPositionExport PosNo=\"" + posNo + "\" ShortDescription=\"Window\" Phase=\"Phase 1\" IsDoor=\"False\">"
                + "<BaseGUID Value=\"" + guid + "\"/>"
                + "<TPositionDim Orientation=\"1\" PartialNo=\"0\" Full=\"True\" Value=\"" + width + "\"/>"
                + "<TPositionDim Orientation=\"2\" PartialNo=\"0\" Full=\"True\" Value=\"1400\"/>"
                + string.Concat(instances)
                + "<TMountingLine ID=\" 1 \" Orientation=\"1\" InnerView=\"True\" X1=\"1200\"/>"
                + "<TMountingLine ID=\"2\" Orientation=\"2\" InnerView=\"True\" Y1=\"1400\"/>"
                + "<TArticleInfo PartNo=\"123\" Typ=\"Profile\"/></TPositionExport>";
        }

        /// <summary>
        /// Writes the export below the installation folder and imports it into the provider's
        /// project list; returns the imported project.
        /// </summary>
        public static Project Import(string xml, string projectGuid)
        {
            // The path is relative to Folder, the file system's root. LoadDocument gets this
            // relative path, while File.WriteAllText needs it combined with Folder. The random
            // name keeps repeated imports from overwriting each other.
            var path = "Downloads/" + Guid.NewGuid().ToString("N") + ".xml";
            Files.ForceDirectories("Downloads");
            File.WriteAllText(Path.Combine(Folder, path), xml);
            var xmlInterface = new XmlInterface();
            xmlInterface.LoadDocument(path);
            // The import appends to the provider's shared list, so projects from earlier calls
            // stay in it. Single throws unless the GUID occurs exactly once, which means each call
            // needs a fresh project GUID.
            xmlInterface.ExtractIntoProjects(ProjectsProvider.Instance.projects, "ws");
            return ProjectsProvider.Instance.projects.Single(p => p.GUID == projectGuid);
        }

        /// <summary>
        /// Imports one position with one instance and makes that instance the current one.
        /// </summary>
        public static Instance CurrentInstance()
        {
            // New GUIDs for the project, position and instance keep each call's project distinct
            // from those left in the shared list.
            var guid = Guid.NewGuid().ToString();
            var project = Import(Export(guid, Position(Guid.NewGuid().ToString(), "1", "1200", Inst(Guid.NewGuid().ToString()))), guid);
            var provider = ProjectsProvider.Instance;
            provider.ProjID = project.ID;
            provider.PosID = project.Positions[0].ID;
            provider.InstID = project.Positions[0].Instances[0].ID;
            // The provider outlives each test, so these defaults are reset on every call before
            // GetCurrentInstance is asked for the instance that the three IDs above select.
            provider.DefaultWallSectionTypeForWindow = null;
            provider.DefaultIsMeterLevel = true;
            return provider.GetCurrentInstance();
        }
    }
}
