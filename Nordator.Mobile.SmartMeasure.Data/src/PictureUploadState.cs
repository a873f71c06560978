/*
 * Persists one row per picture with its name, path, owning project ID and upload state.
 * PictureUploadStates loads the whole table and creates entries marked NotUploaded. It gives
 * counts over the loaded items and a static query of the database for pending pictures.
 * DeleteAllUploaded removes rows directly from the table.
 */
using System;
using System.Collections.Generic;
using SQLite.Net;
using System.Linq;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class PictureUploadState : DatabaseObjectListItem
    {
        public PictureUploadState() { }

        public UInt32 UploadID { get; set; }
        public String Name { get; set; }
        public String Path { get; set; }
        /// <summary>
        /// Indexed for lookups by project. ParentProject is not stored, so only this ID links a
        /// stored row to its project.
        /// </summary>
        [Indexed]
        public  int ProjectID { get; set;}
        [Ignore]
        public Project ParentProject { get; set;}

        public CurrentState CurrentState { get; set; }

    }

    public enum CurrentState
    {
        Uploaded,
        NotUploaded

    }

    public class PictureUploadStates : DatabaseObjectList<PictureUploadState>
    {

        public PictureUploadStates(Project project):base(project)

        {

        }

        public PictureUploadStates():base(null) {}



        /// <summary>
        /// Reads every row of the table, not only the rows of ParentObject's project.
        /// </summary>
        protected override List<PictureUploadState> getTable()
        {
            var query = new List<PictureUploadState>();

            query.AddRange(Connection.Table<PictureUploadState>());

            return query;
        }

        /// <summary>
        /// projectID defaults to 0 and is stored as given. ParentObject only fills the unstored
        /// ParentProject.
        /// </summary>
        public PictureUploadState CreateNewEntry(string pictureName, string picturePath, int projectID = 0)
        {
            var state = new PictureUploadState()
            {
                CurrentState = CurrentState.NotUploaded,
                Name = pictureName,
                Path = picturePath,
                ParentProject = (Project)ParentObject,
                ProjectID = projectID
            };
            AddNewEntry(state);
            return state;
        }

        public void DeleteAllUploaded()
        {
            // CurrentState is compared as an integer. Uploaded is the first enum member and so has
            // the value 0, which means reordering CurrentState would change which rows this
            // deletes. The rows are removed from the table, not through the list entries.
            var command = Connection.CreateCommand("DELETE FROM PictureUploadState WHERE CurrentState=0;");
            command.ExecuteNonQuery();
        }
            
        public static List<PictureUploadState> GetAllNotUploaded
        {
            get 
            {                
                var query = new List<PictureUploadState>();
                // Static and independent of any loaded list. It returns an empty list when there
                // is no connection.
                if (Connection != null)
                {
                    query.AddRange(Connection.Table<PictureUploadState>().Where(x => x.CurrentState == CurrentState.NotUploaded));
                }
                return query; 
            }
        }

        public int GetTotalCount
        {
            get { return this.Count(); }
        }

        public int UploadedCount
        {
            get { return this.Count(x => x.CurrentState == CurrentState.Uploaded);}
        }

    }
}
