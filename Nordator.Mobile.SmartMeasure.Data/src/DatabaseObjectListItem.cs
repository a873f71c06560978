/*
 * Base types for rows held in DatabaseObjectList. Each item has an autoincrement ID, a hook for
 * loading its own sublists once, shallow cloning, and property notifications that write the item
 * straight to the database. AdvDatabaseObjectListItem adds a GUID column and a Folder that is kept
 * out of the database and XML and is set by the owning list.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Nordator.Mobile.Components.Database;
using SQLite.Net;
using SQLite.Net.Attributes;
using Nordator.Framework.Common.IO;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public abstract class DatabaseObjectListItem : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Members

        /// <summary>
        /// Each item fetches its connection in its own constructor.
        /// </summary>
        protected SQLiteConnection connection;
        protected int id;
        bool sublistsLoaded = false;
        /// <summary>
        /// Resolved once for the type through DependencyFactory.
        /// </summary>
        protected static IFileSystem fileSystem = Nordator.Framework.Common.DependencyFactory.Instance.GetDependency<IFileSystem>();

        #endregion

        #region Constructor
        protected DatabaseObjectListItem()
        {
            if (connection == null)
                connection = DatabaseConnection.GetConnection();
        }
        #endregion

        /// <summary>
        /// Writes the whole item to the database in its own transaction on every property change;
        /// failures, including an already open transaction, are swallowed and then no event is
        /// raised. A transaction begun here whose update fails is rolled back, so later changes
        /// can begin theirs.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            bool begun = false;
            try
            {
                connection.BeginTransaction();
                begun = true;
                connection.Update(this);
                connection.Commit();
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception exc)
            {
                if (begun)
                    connection.Rollback();
            }
        }

        #region Properties

        [PrimaryKeyAttribute, AutoIncrementAttribute]
        [XmlIgnore]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone shares the source's connection,
        /// sublist objects and PropertyChanged handlers until a subclass replaces them; parent is
        /// not used here.
        /// </summary>
        public virtual DatabaseObjectListItem Clone(DatabaseObjectListItem parent)
        {
            DatabaseObjectListItem clonedEntry = MemberwiseClone() as DatabaseObjectListItem;
            return clonedEntry;
        }

        public void LoadSubLists()
        {
            // The flag is set only after loadSubLists returns, so a load that throws is tried
            // again next time.
            if (!sublistsLoaded)
                loadSubLists();

            sublistsLoaded = true;
        }

        /// <summary>
        /// Only the main list of each sublist is queried here; the owning list's Load goes on to
        /// the deeper levels.
        /// </summary>
        protected virtual void loadSubLists()
        {
            IDatabaseList[] lists = GetSubLists();
            foreach (IDatabaseList list in lists)
                list.LoadMainList();
        }

        public virtual IDatabaseList[] GetSubLists()
        {
            return new IDatabaseList[0];
        }

        #endregion
    }

    public abstract class AdvDatabaseObjectListItem : DatabaseObjectListItem
    {
        #region Members
        string folder;
        #endregion

        #region Constructor
        protected AdvDatabaseObjectListItem()
            : base()
        { }
        #endregion

        #region Properties
        public string GUID { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Virtual so a subclass can compute Folder instead of returning the stored value.
        /// </summary>
        protected virtual string getFolder()
        {
            return folder;
        }
        #endregion

        #region Ignored
        [Ignore]
        [XmlIgnore]
        public string Folder
        {
            get { return getFolder(); }
            set { folder = value; }
        }
        #endregion
    }
}
