/*
 * Mirrors a database table in memory as a List<T> of rows that belong to one parent object,
 * selected by the parent's ID. Load first runs LoadMainList, which queries the rows once through
 * getTable. It then runs LoadSubLists on each item and Load on every item's sublists, so a tree of
 * lists fills from the top down. Adding and deleting change the database first and the list
 * second. AdvDataBaseObjectList<T> also gives every entry a folder on the file system; the folder
 * is created when entries are loaded or added and is deleted with the entry.
 */
using System.Collections.Generic;
using Nordator.Mobile.Components.Database;
using SQLite.Net;
using SQLite.Net.Attributes;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public abstract class DatabaseObjectList<T> : List<T>, IDatabaseList
           where T : DatabaseObjectListItem
    {
        #region Members
        /// <summary>
        /// Static in a generic class, so there is one connection per closed type, such as
        /// DatabaseObjectList&lt;Comment&gt;, fetched by the first constructor of that type.
        /// </summary>
        static SQLiteConnection connection;
        DatabaseObjectListItem parentObject;
        bool sublistsLoaded = false;
        /// <summary>
        /// Protected so a subclass can tell whether the rows were already queried.
        /// </summary>
        protected bool mainListLoaded = false;
        #endregion

        #region Constructor
        public DatabaseObjectList(DatabaseObjectListItem parentObject)
        {
            this.parentObject = parentObject;

            if (connection == null)
                connection = DatabaseConnection.GetConnection();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Saves items to database in an own transaction; a failing update rolls it back and throws
        /// </summary>
        /// <returns>true - save was successful</returns>
        public virtual bool Save()
        {
            if (!Connection.IsInTransaction)
            {
                Connection.BeginTransaction();

                try
                {
                    // Each Update writes one item's row, matched by its primary key.
                    foreach (DatabaseObjectListItem item in this)
                        Connection.Update(item);
                }
                catch
                {
                    Connection.Rollback();
                    throw;
                }

                Connection.Commit();
                return true;
            }
            else
                return false;
        }

        public virtual void Load()
        {
            // By default, LoadSubLists already calls LoadMainList on each item's sublists, so the
            // Load calls below find those lists loaded and skip a second query.
            LoadMainList();
            LoadSubLists();

            foreach (T item in this)
            {
                IDatabaseList[] subLists = item.GetSubLists();

                foreach (IDatabaseList list in subLists)
                    list.Load();
            }
        }

        protected abstract List<T> getTable();

        public virtual void LoadMainList()
        {
            if (!mainListLoaded)
            {
                List<T> entries = getTable();
                AddRange(entries);
            }

            // Set even when the block was skipped, but not set if getTable throws, so a failed
            // query is tried again next time.
            mainListLoaded = true;
        }

        public void LoadSubLists()
        {
            if (!sublistsLoaded)
            {
                foreach (T entry in this)
                {
                    entry.LoadSubLists();
                }
            }

            sublistsLoaded = true;
        }

        public virtual void AddNewEntry(T input)
        {
            AddNewEntry(Count, input);
        }

        public virtual void AddNewEntry(int pos, T input)
        {
            // Inserting first lets SQLite.Net fill in the autoincrement ID on the item before it
            // enters the list.
            connection.Insert(input);
            Insert(pos, input);
        }

        public virtual void UpdateSingleEntry(T update)
        {
            Connection.Update(update);
        }

        protected static SQLiteConnection Connection
        {
            get { return connection; }
        }

        protected void RemoveFromDB(int ID)
        {
            Connection.BeginTransaction();
            Connection.Delete<T>(ID);
            Connection.Commit();
        }

        public void DeleteEntry(T delEntry)
        {
            // An entry not in the list gives index -1, and the indexer then throws
            // ArgumentOutOfRangeException.
            DeleteEntry(IndexOf(delEntry));
        }

        public virtual void DeleteEntry(int index)
        {
            // The row is deleted by the item's ID in its own transaction before the entry leaves
            // the list.
            RemoveFromDB(this[index].ID);
            RemoveAt(index);
        }

        public virtual T GetEntryByID(int ID)
        {
            // Returns null when no entry has that ID.
            return Find((T obj) => { return (obj.ID == ID); });
        }

        #endregion

        #region Properties

        public virtual DatabaseObjectListItem ParentObject
        {
            get { return parentObject; }
        }
        #endregion
    }

    public abstract class AdvDataBaseObjectList<T> : DatabaseObjectList<T>
        where T : AdvDatabaseObjectListItem
    {
        #region Members
        protected static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();
        #endregion

        #region Constructor
        protected AdvDataBaseObjectList(DatabaseObjectListItem parentObject)
            : base(parentObject)
        {
        }
        #endregion

        public AdvDatabaseObjectListItem GetObjectByGUID(string GUID)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].GUID == GUID)
                    return this[i];
            }

            return null;
        }

        /// <summary>
        /// The folder loop runs on every call, even when the base skipped the query, and creates
        /// any folder that is missing.
        /// </summary>
        public override void LoadMainList()
        {
            base.LoadMainList();

            foreach (AdvDatabaseObjectListItem entry in this)
            {
                entry.Folder = getFolderForEntry(entry);
                if (!fileSystem.DirectoryExists(entry.Folder))
                    fileSystem.CreateDirectory(entry.Folder);
            }
        }

        public override void AddNewEntry(int pos, T input)
        {
            base.AddNewEntry(pos, input);

            // The folder is set after the base insert, so getFolderForEntry sees the entry with
            // its ID and GUID in place.
            input.Folder = getFolderForEntry(input);

            if (!fileSystem.DirectoryExists(input.Folder))
                fileSystem.CreateDirectory(input.Folder);
        }

        public override void DeleteEntry(int index)
        {
            // The directory goes first, then the row and the list entry.
            fileSystem.DeleteDirectory(this[index].Folder, false);
            base.DeleteEntry(index);
        }

        protected abstract string getFolderForEntry(AdvDatabaseObjectListItem entry);

        public bool ContainsGUID(string GUID)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].GUID == GUID)
                    return true;
            }

            return false;
        }
    }
}
