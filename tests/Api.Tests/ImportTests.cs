/*
 * Imports project exports built by the shared TestSetup helpers into the app's storage and checks
 * the resulting project, position and instance states, including a second import that updates the
 * first. The constructor opens the setup before every test, since xUnit builds a new instance per
 * test, and G gives fresh GUIDs so projects from different tests don't collide in shared storage.
 * The last test writes an imported project back out as XML and reads the file with LINQ to XML.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Nordator.Mobile.SmartMeasure.API;
using Nordator.Mobile.SmartMeasure.Data;
using Xunit;
using static Api.Tests.TestSetup;

namespace Api.Tests
{
    public class ImportTests
    {
        public ImportTests()
        {
            Open();
        }

        static string G()
        {
            return Guid.NewGuid().ToString();
        }

        [Fact]
        public void ExportIsImportedThenUpdatedWithChangedRemovedAndMovedInstances()
        {
            string guid = G(), pa = G(), pb = G(), a1 = G(), a2 = G(), a3 = G(), b1 = G();
            var culture = Thread.CurrentThread.CurrentCulture;
            // Pinned to en-US so the "." in "1234.5" is the decimal separator; the finally block
            // restores the thread's culture for other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var project = Import(Export(guid, Position(pa, "1", "1234.5", Inst(a1), Inst(a2), Inst(a3)), Position(pb, "2", "900", Inst(b1))), guid);

                Assert.Equal("Site", project.Name);
                Assert.Equal(ProjectState.Added, project.ProjectState);
                var posA = project.Positions.Single(p => p.GUID == pa);
                Assert.Equal("Window", posA.Description);
                Assert.Equal("L1", posA.LosGUID);
                Assert.Single(posA.ArticleInfos);
                // "1234.5" under a "." culture must stay 1234.5, not become 12345.
                Assert.Equal(1234.5f, Globalization.floatParse(posA.DimensionCoordinates.Single(d => d.Orientation == 1).DefaultValue));
                var inst = posA.Instances.Single(i => i.GUID == a1);
                Assert.Equal(posA.DimensionCoordinates.Count, inst.PositionDimensions.Count);
                // Each imported instance gets two wall sections, in LogiID order 2 then 1, with
                // none selected (-1).
                Assert.Equal(new[] { "2", "1" }, inst.WallSections.Select(w => w.LogiID).ToArray());
                Assert.All(inst.WallSections, w => Assert.Equal(-1, w.SelectedWallSection));
                // A measured height is saved before the update, so the update can be checked for
                // keeping it.
                inst.PositionDimensions.Single(d => d.Orientation == 2).Value = "1390";
                inst.PositionDimensions.Save();

                // The update drops a2 and a3 from pa, moves a3 to pb beside a new instance,
                // changes pa's orientation-1 default to 1300 and lists the positions in reverse
                // order.
                var xmlUpdate = Export(guid, Position(pb, "2", "900", Inst(b1), Inst(G(), a3)), Position(pa, "1", "1300", Inst(a1)));
                project = Import(xmlUpdate, guid);

                Assert.Equal(ProjectState.Updating, project.ProjectState);
                posA = project.Positions.Single(p => p.GUID == pa);
                var posB = project.Positions.Single(p => p.GUID == pb);
                // Only a1 is left under pa; the changed default marks both pa and a1 as HasChanges
                // and replaces a1's orientation-1 value.
                Assert.Equal(new[] { a1 }, posA.Instances.Select(i => i.GUID).ToArray());
                Assert.Equal(PositionState.HasChanges, posA.PositionState);
                Assert.Equal(Instance.State.HasChanges, posA.Instances[0].InstanceState);
                Assert.Equal("1300", posA.Instances[0].PositionDimensions.Single(d => d.Orientation == 1).Value);
                // The height kept its default, so its measured value stays.
                Assert.Equal("1390", posA.Instances[0].PositionDimensions.Single(d => d.Orientation == 2).Value);
                // The moved instance keeps its GUID, is marked Updated and gets its folder under
                // pb's folder, while the untouched b1 stays Unchanged.
                var moved = posB.Instances.Single(i => i.GUID == a3);
                Assert.Equal(Instance.State.Updated, moved.InstanceState);
                Assert.Equal(Instance.State.Unchanged, posB.Instances.Single(i => i.GUID == b1).InstanceState);
                Assert.True(Files.DirectoryExists(posB.Folder + "/" + a3));

                // A fresh Projects list read from storage confirms the move was saved and not only
                // held in memory.
                var reloaded = new Projects();
                reloaded.LoadMainList();
                var stored = reloaded.Single(p => p.GUID == guid);
                stored.Positions.Load();
                Assert.Contains(a3, stored.Positions.Single(p => p.GUID == pb).Instances.Select(i => i.GUID));

                // The same export again: the moved instance is found under its old GUID where it now is.
                project = Import(xmlUpdate, guid);
                Assert.Single(project.Positions.Single(p => p.GUID == pb).Instances, i => i.GUID == a3);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnchangedReimportRestoresTheProjectState()
        {
            string guid = G(), pa = G(), a1 = G();
            var xml = Export(guid, Position(pa, "1", "1000", Inst(a1)));
            Import(xml, guid);
            // The second, identical import must leave the project Added rather than Updating, and
            // its instance Unchanged.
            var project = Import(xml, guid);

            Assert.Equal(ProjectState.Added, project.ProjectState);
            Assert.Equal(Instance.State.Unchanged, project.Positions[0].Instances[0].InstanceState);
        }

        [Fact]
        public void SaveProjectWritesTheProjectTreeAndOverwrites()
        {
            var guid = G();
            var project = Import(Export(guid, Position(G(), "7", "1000", Inst(G()), Inst(G()))), guid);
            Files.ForceDirectories("Backup");
            var path = "Backup/" + guid + ".xml";
            new XmlInterface().Dispose();

            // Saving twice to the same path must overwrite, so the file still holds one project: a
            // single PosNo and two instances with two wall sections each.
            XmlInterface.SaveProject(project, path);
            XmlInterface.SaveProject(project, path);

            var doc = XDocument.Load(System.IO.Path.Combine(Folder, path));
            Assert.Equal("Project", doc.Root.Name.LocalName);
            Assert.Equal(guid, doc.Root.Element("GUID").Value);
            Assert.Equal("7", doc.Descendants("PosNo").Single().Value);
            Assert.Equal(2, doc.Descendants("Instance").Count());
            Assert.Equal(4, doc.Descendants("WallSection").Count());
            Assert.Equal("Middle", doc.Descendants("IndicatorState").First().Value);
        }
    }
}
