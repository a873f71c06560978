/*
 * Keeps the top-level list of projects, which has no parent object. It creates the database tables
 * on construction and again before each full load. It keeps the list sorted newest ImportDate
 * first. LoadedProjects is a counter that PartialLoad sets and that adding and deleting adjust.
 * Deleting a project deletes its positions and its folder. Save returns false instead of throwing
 * when any step fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordator.Mobile.Components.Database;
using SQLite.Net;
using SQLite.Net.Attributes;
using Nordator.Mobile.Components;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class Projects : AdvDataBaseObjectList<Project>
    {
        #region Members
        /// <summary>
        /// Set by PartialLoad to how far loading has reached, capped at Count, and moved by one on
        /// each add or delete.
        /// </summary>
        public int LoadedProjects { get; internal set; } 
        #endregion

        #region Methods

        public Projects() : base(null)
        {
            RenewTables();
        }

        protected override string getFolderForEntry(AdvDatabaseObjectListItem entry)
        {
            Project project = (Project)entry;
            // The project folder sits under the installation path at the location PathProvider
            // gives for the project, and is created if missing.
            string folder = Path.Combine(fileSystem.Pathes.InstallationPath, PathProvider.GetProjectFolder(project));
            fileSystem.ForceDirectories(folder);
            return folder;
        }

        protected override List<Project> getTable()
        {
            // Only the listed columns are read, so any other Project property keeps its default
            // value in the loaded objects.
            var sqliteProjects = Connection.Query<Project>(
            "SELECT Version, PositionID, HasChanges, Name, ProjectState, LastUpload, " +
            "LastUpdate, UploadState, Count, ImportDate, WebserviceGUID, GUID, ID, DoUploadComplete FROM project");

           
                List<Project> projects = new List<Project>();
                projects.AddRange(sqliteProjects);
                return projects;
        }

        public void ClearTables()
        {
            // Drops all eleven tables, which erases every stored row, and then recreates them
            // empty through RenewTables.
            DatabaseConnection.DropTable<WallSection>();
            DatabaseConnection.DropTable<Project>();
            DatabaseConnection.DropTable<Instance>();
            DatabaseConnection.DropTable<WallSectionMeasure>();
            DatabaseConnection.DropTable<DimensionCoordinate>();
            DatabaseConnection.DropTable<PositionDimension>();
            DatabaseConnection.DropTable<PictureUploadState>();
            DatabaseConnection.DropTable<Position>();
            DatabaseConnection.DropTable<Comment>();
            DatabaseConnection.DropTable<LosInfo>();
            DatabaseConnection.DropTable<ArticleInfo>();
            RenewTables();
        }

        public void RenewTables()
        {
            // SQLite.Net CreateTable creates a table only if it does not exist yet, so calling
            // this on every load leaves existing data in place.
            DatabaseConnection.CreateTable<WallSection>();
            DatabaseConnection.CreateTable<PictureUploadState>();
            DatabaseConnection.CreateTable<Project>();
            DatabaseConnection.CreateTable<Instance>();
            DatabaseConnection.CreateTable<WallSectionMeasure>();
            DatabaseConnection.CreateTable<DimensionCoordinate>();
            DatabaseConnection.CreateTable<PositionDimension>();
            DatabaseConnection.CreateTable<Position>();
            DatabaseConnection.CreateTable<Comment>();
            DatabaseConnection.CreateTable<LosInfo>();
            DatabaseConnection.CreateTable<ArticleInfo>();
        }


        public override void LoadMainList()
        {
            RenewTables();
            base.LoadMainList();
            // The comparison is reversed (y against x), so the newest import comes first.
            Sort((x, y) => y.ImportDate.CompareTo(x.ImportDate));
        }

        public List<Project> PartialLoad(int fromLoad, int toLoad)
        {
            
            Sort((x, y) => y.ImportDate.CompareTo(x.ImportDate));
            List<Project> partialList = new List<Project>();

            // Loads the half-open range fromLoad to toLoad and skips indexes past the end; with 25
            // projects, PartialLoad(20, 30) loads indexes 20 to 24 and sets LoadedProjects to 25.
            for (int i = fromLoad; i < toLoad; i++)
            {
                if (i < Count)
                {
                    this[i].Positions.Load();
                    this[i].LosInfos.Load();
                    // Count is set to the number of positions just loaded for the project.
                    this[i].Count = this[i].Positions.Count;
                    partialList.Add(this[i]);
                }
            }

            if (toLoad < Count)
            {
                LoadedProjects = toLoad;
            }
            else
            {
                LoadedProjects = Count;
            }

            return partialList; 


        }

        public override void AddNewEntry(Project input)
        {
            // The new ImportDate is the latest, so after the sort the added project is at index 0.
            input.ImportDate = DateTime.Now;
            base.AddNewEntry(input);

            Sort((x, y) => y.ImportDate.CompareTo(x.ImportDate));
            LoadedProjects++;
        }

        public override void DeleteEntry(int index)
        {
            // The folder path is taken before the project is deleted, and the positions are
            // removed from the last index down before the directory goes.
            string folder = PathProvider.GetProjectFolder(this[index]);

            Project project = this[index];

            for (int i = project.Positions.Count - 1; i >= 0; i--)
            {
                project.Positions.DeleteEntry(i);
            }
         
            fileSystem.DeleteDirectory(folder);
            LoadedProjects--;
            base.DeleteEntry(index);
        }

        public override Project GetEntryByID(int ID)
        {
            List<Project> entries = new List<Project>();
            // Looks in memory first and falls back to querying the database; if neither finds the
            // ID, the single null entry makes the result null.
            if (base.GetEntryByID(ID) != null)
            {
                entries.Add(base.GetEntryByID(ID));
            }
            else
            {
                SQLiteCommand cmd = Connection.CreateCommand("SELECT * FROM Project WHERE ID = ?", ID);
                entries.Add(cmd.ExecuteQuery<Project>().FirstOrDefault()); 
            }

            return entries.FirstOrDefault(); 
        }

        public bool SaveOneProjectMainList(int ID)
        {
            // Saves only when no transaction is running and returns false otherwise, so it never
            // nests in an outer transaction. A failing update rolls the transaction back and throws.
            if (!Connection.IsInTransaction)
            {
                Connection.BeginTransaction();
                try
                {
                    Connection.Update(this.Where(x => x.ID == ID).ToList().FirstOrDefault());
                }
                catch
                {
                    Connection.Rollback();
                    throw;
                }
                Connection.Commit();
                return true;
            }
            return false;         
        }

        public override bool Save() 
        {
            try
            {
                // Each project's positions and LosInfos are saved before the projects themselves,
                // and any exception along the way is turned into a false result.
                foreach (var project in this)
                {
                    project.Positions.Save();
                    project.LosInfos.Save();
                }
                return base.Save();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Merge(Project project, bool Override)
        {
            bool found = false;
            // Matches by GUID, not ID; with Override every matching entry is replaced, and without
            // it a match is left untouched.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].GUID == project.GUID)
                {
                    found = true;
                    if (Override)
                        this[i] = project; 
                }
            }
            // A project with an unknown GUID is appended at the end, without re-sorting and
            // without changing LoadedProjects.
            if (!found)
                Add(project); 
        }

        #endregion

    }
}
