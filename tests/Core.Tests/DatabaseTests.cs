/*
 * Exercises the database-backed project tree through the shared folder and database from
 * TestDatabase; the constructor calls TestDatabase.Open so that its static setup runs before each
 * test. Each test creates its own project with a new GUID and finds its rows by that GUID or by
 * ID, even though all tests share one database. Results are read back through a fresh Projects
 * list or direct SQL queries, so they show stored rows rather than objects held in memory.
 */
using System.IO;
using System.Linq;
using Nordator.Mobile.Components.Database;
using Nordator.Mobile.SmartMeasure.Data;
using Xunit;

namespace Core.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            TestDatabase.Open();
        }

        /// <summary>
        /// AddNewEntry puts the project into the given list; the generated GUID lets tests find it
        /// again after a reload.
        /// </summary>
        static Project NewProject(Projects projects, string name)
        {
            var project = new Project { Name = name, GUID = Nordator.Mobile.Components.GUIDGenerator.GetNewGUID() };
            projects.AddNewEntry(project);
            return project;
        }

        [Fact]
        public void ProjectTreeIsStoredReadBackAndDeleted()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "Site A");
            var position = project.Positions.CreateNewEntry(project, "Pos 1", false);
            // CreateNewEntry already makes one instance, so generating one more gives the two
            // instances expected after the reload.
            position.Instances.GenerateNewInstances(1);
            var instance = position.Instances[0];
            instance.InstanceDescription = "left of door";
            instance.WallSections.GenerateNewWallSection(2, false);
            instance.WallSections[0].Details.AddNewEntry(new WallSectionMeasure { Value = "120", WallSectionID = instance.WallSections[0].ID });
            var comment = instance.Comments.CreateNewComment(instance, Comments.CommentType.Text);
            comment.PreviewText = "check sill";
            // One Save writes the whole tree, which is then read through a separate list.
            projects.Save();

            var reloaded = new Projects();
            reloaded.LoadMainList();
            // The first page of up to ten is enough, since the list is newest first and this
            // project was just created.
            var loaded = reloaded.PartialLoad(0, 10).Single(p => p.GUID == project.GUID);
            Assert.Equal("Site A", loaded.Name);
            var loadedPosition = loaded.Positions.Single();
            Assert.Equal("Pos 1", loadedPosition.PosNo);
            Assert.Equal(2, loadedPosition.Instances.Count);
            var loadedInstance = loadedPosition.Instances.Single(i => i.GUID == instance.GUID);
            Assert.Equal("left of door", loadedInstance.InstanceDescription);
            Assert.Equal("120", loadedInstance.WallSections.Single().Details.Single().Value);
            Assert.Equal("check sill", loadedInstance.Comments.Single().PreviewText);
            Assert.Equal(comment.VersionGUID, loadedInstance.Comments.Single().VersionGUID);
            Assert.True(Directory.Exists(loadedInstance.Folder));

            // The ID is captured before the delete so that the orphan check can still query for
            // the section's measures.
            int sectionId = loadedInstance.WallSections[0].ID;
            // Deleting the project also removes its folder, its instances and the measures of its
            // wall sections.
            reloaded.DeleteEntry(reloaded.IndexOf(loaded));
            Assert.False(Directory.Exists(loaded.Folder));
            Assert.Null(reloaded.GetEntryByID(loaded.ID));
            Assert.Empty(DatabaseConnection.GetConnection().Query<Instance>("SELECT * FROM Instance WHERE ElevationId = ?", loadedPosition.ID));
            Assert.Empty(DatabaseConnection.GetConnection().Query<WallSectionMeasure>("SELECT * FROM WallSectionMeasure WHERE WallSectionID = ?", sectionId));
        }

        [Fact]
        public void ProjectsListNewestFirstAndFindByIdFallsBackToTheDatabase()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var older = NewProject(projects, "older");
            // The pause makes the two creation times differ, so the newest-first order is
            // deterministic.
            System.Threading.Thread.Sleep(20);
            var newer = NewProject(projects, "newer");

            var fresh = new Projects();
            fresh.LoadMainList();
            Assert.True(fresh.IndexOf(fresh.Single(p => p.GUID == newer.GUID)) < fresh.IndexOf(fresh.Single(p => p.GUID == older.GUID)));
            var page = fresh.PartialLoad(0, 1);
            Assert.Equal(newer.GUID, page.Single().GUID);
            // A page of one loads only the newer project, and LoadedProjects counts exactly that
            // one.
            Assert.Equal(1, fresh.LoadedProjects);

            // A list that was never loaded still finds the project, because GetEntryByID falls
            // back to the database.
            var empty = new Projects();
            Assert.Equal("older", empty.GetEntryByID(older.ID).Name);
        }

        [Fact]
        public void DeletingAWallSectionRemovesAllItsMeasures()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "walls");
            var instance = project.Positions.CreateNewEntry(project, "W", false).Instances[0];
            instance.WallSections.GenerateNewWallSection(1, false);
            var section = instance.WallSections[0];
            // Four measures with PartialNo 0 to 3 are added, and deleting the section must remove
            // every one of them.
            for (int i = 0; i < 4; i++)
                section.Details.AddNewEntry(new WallSectionMeasure { WallSectionID = section.ID, PartialNo = i });

            instance.WallSections.DeleteEntry(0);

            Assert.Empty(DatabaseConnection.GetConnection().Query<WallSectionMeasure>("SELECT * FROM WallSectionMeasure WHERE WallSectionID = ?", section.ID));
        }

        [Fact]
        public void NewPositionsAndMeasurementsAreListedOnceInTheirOwnFolders()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "new");
            var position = project.CreateNewPosition();
            var instance = position.CreateNewMeasurement();

            Assert.Equal(new[] { position }, project.Positions);
            Assert.Equal(new[] { instance }, position.Instances);
            position.Instances.DeleteEntry(0);
            // Deleting the only instance leaves the position's folder in place.
            Assert.True(Directory.Exists(position.Folder));
        }

        [Fact]
        public void ClonesAreStoredUnderTheirNewParentAndLeaveTheSourceAlone()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "clones");
            var position = project.Positions.CreateNewEntry(project, "C", false);
            var instance = position.Instances[0];
            instance.Comments.CreateNewComment(instance, Comments.CommentType.Text);
            var connection = DatabaseConnection.GetConnection();

            // Cloning into the same position must not add a comment to the source or change the
            // GUID in its stored row.
            instance.Clone(position);
            Assert.Single(instance.Comments);
            Assert.Equal(instance.GUID, connection.Query<Instance>("SELECT * FROM Instance WHERE ID = ?", instance.ID).Single().GUID);

            var coordinate = new DimensionCoordinate { PositionID = position.ID };
            position.DimensionCoordinates.AddNewEntry(coordinate);
            var other = project.Positions.CreateNewEntry(project, "D", false);
            // The cloned coordinate's stored row points to the new parent position, other.
            var cloned = coordinate.Clone(other);
            Assert.Equal(other.ID, connection.Query<DimensionCoordinate>("SELECT * FROM DimensionCoordinate WHERE ID = ?", cloned.ID).Single().PositionID);

            // With no instances left and both image files present (one byte each), the cloned
            // position has no instances either.
            position.Instances.DeleteEntry(0);
            File.WriteAllBytes(position.ImageFileMain, new byte[1]);
            File.WriteAllBytes(position.ImageFileWhite, new byte[1]);
            Assert.Empty(position.Clone("C Copy", project).Instances);
        }

        [Fact]
        public void OnlyPicturesNotYetUploadedAreListedAsNotUploaded()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "pictures");
            var sent = project.PictureUploadStates.CreateNewEntry("a.jpg", "a.xml", project.ID);
            var waiting = project.PictureUploadStates.CreateNewEntry("b.jpg", "b.xml", project.ID);
            // Only the first state is marked uploaded, and Save stores that change before the
            // static list is queried.
            sent.CurrentState = CurrentState.Uploaded;
            project.PictureUploadStates.Save();

            Assert.Contains(PictureUploadStates.GetAllNotUploaded, p => p.ID == waiting.ID);
            Assert.DoesNotContain(PictureUploadStates.GetAllNotUploaded, p => p.ID == sent.ID);
        }

        [Fact]
        public void AFailedUpdateIsRolledBackSoLaterChangesAreStored()
        {
            var projects = new Projects();
            projects.LoadMainList();
            var project = NewProject(projects, "refused");
            var position = project.Positions.CreateNewEntry(project, "R", false);
            var instance = position.Instances[0];
            var connection = DatabaseConnection.GetConnection();
            // These SQLite triggers make any update to the given value abort, which forces both
            // saves below to fail.
            connection.CreateCommand("CREATE TRIGGER refuse BEFORE UPDATE ON Instance WHEN NEW.InstanceDescription = 'refused' BEGIN SELECT RAISE(ABORT, 'refused'); END").ExecuteNonQuery();
            connection.CreateCommand("CREATE TRIGGER refuseProject BEFORE UPDATE ON Project WHEN NEW.Name = 'refused' BEGIN SELECT RAISE(ABORT, 'refused'); END").ExecuteNonQuery();
            try
            {
                instance.InstanceDescription = "refused";
                Assert.ThrowsAny<System.Exception>(() => position.Instances.Save());
                project.Name = "refused";
                Assert.ThrowsAny<System.Exception>(() => projects.SaveOneProjectMainList(project.ID));
                // The assertion further down expects this value in the row even though no Save
                // call follows the assignment.
                instance.InstanceDescription = "stored";
            }
            finally
            {
                // Dropping the triggers in finally keeps them from refusing updates in later tests
                // that share the database.
                connection.CreateCommand("DROP TRIGGER refuse").ExecuteNonQuery();
                connection.CreateCommand("DROP TRIGGER refuseProject").ExecuteNonQuery();
            }

            Assert.Equal("stored", connection.Query<Instance>("SELECT * FROM Instance WHERE ID = ?", instance.ID).Single().InstanceDescription);
        }
    }
}
