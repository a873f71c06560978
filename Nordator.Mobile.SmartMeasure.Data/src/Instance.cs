/*
 * Models one instance of a position, stored in the Instance table and linked to its position
 * through ElevationId, with three sublists: wall sections, comments and position dimensions.
 * Instances loads the instances of a position and gives each a folder named by its GUID under the
 * position folder. It also generates new instances and deletes or saves them together with their
 * sublists, children first. Cloning is a sequence: Clone makes a detached copy, then
 * CloneWallSections and CloneDimensions fill its new lists. Some setters write the row straight to
 * the database, while the rest reach it only through Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class Instance : AdvDatabaseObjectListItem
    {
        #region Enums

        /// <summary>
        /// Entries marked Deleted are skipped by the counting methods of Instances.
        /// </summary>
        public enum State
        {
            None = 0,
            Deleted,
            New,
            Changed,
            HasChanges,
            Unchanged,
            Updated,
            Closed,
            Active,
            done
        }

        #endregion

        #region Members
        string _versionGUID;
        State state = State.None;
        string pictureGUID = string.Empty;
        string instanceDescription = string.Empty;
        WallSections wallSections;
        PositionDimensions positionDimensions;
        string oldGUID = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// ID and ElevationId are -1 until the row is inserted and linked; the three sublists start
        /// empty and are filled only by loading or generation.
        /// </summary>
        public Instance()
            : base()
        {
            id = -1;
            ElevationId = -1;
            positionDimensions = new PositionDimensions(this);
            Comments = new Comments(this);
            wallSections = new WallSections(this);
            ElementCommentSet = false;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Unlike Clone, the copy keeps the same ID, GUID and sublist objects as the source.
        /// </summary>
        public Instance ShallowCopy()
        {
            return (Instance)this.MemberwiseClone();
        }
        #endregion

        #region Properties

        public string VersionGUID
        {
            get { return _versionGUID; }

            set
            {
                if (!string.Equals(oldGUID, LocationPictureGUID))
                {
                    _versionGUID = GUIDGenerator.GetNewGUID();
                }
            }
        }

        /// <summary>
        /// The order here is the order in which loading visits the sublists.
        /// </summary>
        public override IDatabaseList[] GetSubLists()
        {
            return new IDatabaseList[] { wallSections, Comments, positionDimensions };
        }

        /// <summary>
        /// The clone gets ID -1 (the setters below write to the row of its ID) and its own empty
        /// comment, wall-section and dimension lists, so nothing done to it reaches the source;
        /// CloneWallSections and CloneDimensions fill them.
        /// </summary>
        public override DatabaseObjectListItem Clone(DatabaseObjectListItem parent)
        {
            Instance clonedEntry = base.Clone(parent) as Instance;

            clonedEntry.ID = -1;
            clonedEntry.GUID = GUIDGenerator.GetNewGUID();
            clonedEntry.Comments = new Comments(clonedEntry);
            clonedEntry.WallSections = new WallSections(clonedEntry);
            clonedEntry.PositionDimensions = new PositionDimensions(clonedEntry);
            clonedEntry.InstanceState = State.New;
            clonedEntry.LocationPictureGUID = string.Empty;

            return clonedEntry;
        }

        /// <summary>
        /// Clones are appended in source order, each added to the clone's list through AddNewEntry.
        /// </summary>
        public void CloneWallSections(Instance clone)
        {
            for (int i = 0; i < wallSections.Count; i++)
            {
                clone.WallSections.AddNewEntry(
                    wallSections[i].Clone(clone) as WallSection);
            }
        }

        /// <summary>
        /// Builds a fresh dimension list for the clone and pairs source dimension i with
        /// coordinates[i], so coordinates needs at least as many entries as there are source
        /// dimensions; InstanceID takes clone.ID as it is at this moment.
        /// </summary>
        public void CloneDimensions(Instance clone, DimensionCoordinates coordinates)
        {
            PositionDimensions clonedDimensions = new PositionDimensions(clone);
            clone.PositionDimensions = clonedDimensions;

            for (int i = 0; i < PositionDimensions.Count; i++)
            {
                PositionDimension newDimension = new PositionDimension();
                newDimension.ID = -1;
                // AddNewEntry runs before the fields below are assigned.
                clonedDimensions.AddNewEntry(newDimension);
                newDimension.InsideView = PositionDimensions[i].InsideView;
                newDimension.Full = PositionDimensions[i].Full;
                newDimension.InstanceID = clone.ID;
                // Value starts from the source's default value, not its entered value, so an
                // entered value is not carried over.
                newDimension.Value = positionDimensions[i].DefaultValue;
                newDimension.DefaultValue = positionDimensions[i].DefaultValue;
                newDimension.Orientation = PositionDimensions[i].Orientation;
                newDimension.CoordinateID = coordinates[i].ID;
                newDimension.PartialNo = PositionDimensions[i].PartialNo;
            }
        }

        /// <summary>
        /// [Ignore] keeps the sublists out of the Instance table; they are loaded from their own
        /// tables.
        /// </summary>
        [Ignore]
        public WallSections WallSections
        {
            get { return wallSections; }
            set { wallSections = value; }
        }

        [Ignore]
        public PositionDimensions PositionDimensions
        {
            get { return positionDimensions; }
            set { positionDimensions = value; }
        }

        public string OldGUID
        {
            get { return oldGUID; }
            set { oldGUID = value; }
        }

        public bool FromLogiKal { get; set; }

        [Ignore]
        public Comments Comments { get; set; }

        /// <summary>
        /// Kept out of XML but still a database column.
        /// </summary>
        [XmlIgnore]
        public bool ElementCommentSet { get; set; }

        private bool getHasPicture()
        {
            // True once a location picture GUID is set; Clone clears it, so a clone has no
            // picture.
            return ((!String.IsNullOrEmpty(LocationPictureGUID)));
        }

        [XmlIgnore]
        [Ignore]
        public bool HasPicture
        {
            get { return getHasPicture(); }
        }

        /// <summary>
        /// Example: with InsideView false, an outer-view section without a measure makes this
        /// false, while an inner-view section without one is ignored; having no sections at all
        /// also gives false.
        /// </summary>
        private bool getHasMeasure()
        {
            if (wallSections.Count == 0)
                return false;

            foreach (WallSection section in wallSections)
            {
                if (!section.HasMeasure && section.InnerView == InsideView)
                    return false;
            }

            return true;
        }

        [XmlIgnore]
        [Ignore]
        public bool HasMeasure
        {
            get { return getHasMeasure(); }
        }

        [XmlIgnore]
        public bool InsideView { get; set; }

        private bool getHasElementMeasure()
        {
            // True as soon as one dimension has a non-null default and a value different from it.
            foreach (PositionDimension dim in positionDimensions)
            {
                if (dim.Value != dim.DefaultValue && dim.DefaultValue != null)
                    return true;
            }

            return false;
        }

        [XmlIgnore]
        [Ignore]
        public bool HasElementMeasure
        {
            get { return getHasElementMeasure(); }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Holds the parent position's ID; Instances queries on it and Save stamps it again.
        /// </summary>
        [IndexedAttribute]
        [XmlIgnore]
        public int ElevationId { get; set; }

        public float Left { get; set; }

        public float Top { get; set; }

        public float HeightInPicture { get; set; }

        public float WidthInPicture { get; set; }

        public float PictureWidth { get; set; }

        public float PictureHeight { get; set; }

        public string Picture
        {
            get
            {
                // Path.Combine joins the installation path, the pictures folder and the GUID with
                // .jpg, e.g. GUID p gives <pictures folder>/p.jpg; with no picture GUID the file
                // name is just .jpg.
                string pic = Path.Combine(fileSystem.Pathes.InstallationPath, PathProvider.GetPicturesFolder(), LocationPictureGUID + ".jpg");
                return pic;
            }
        }

        public string LocationPictureGUID
        {
            get
            {
                if (!string.IsNullOrEmpty(pictureGUID))
                {
                    return pictureGUID;
                }

                return pictureGUID;
            }

            set
            {
                pictureGUID = value;
                // NotifyPropertyChanged writes the whole row, so any other unsaved field of this
                // instance reaches the database with it.
                NotifyPropertyChanged();
            }
        }

        public State InstanceState
        {
            get { return state; }
            // A plain setter; the state reaches the database only through Save.
            set { state = value; }
        }

        public string InstanceDescription
        {
            get { return instanceDescription; }
            set
            {
                instanceDescription = value;
                NotifyPropertyChanged();
            }
        }
        #endregion
    }

    public class Instances : AdvDataBaseObjectList<Instance>
    {
        #region Constructor
        /// <summary>
        /// No parent: ParentObject is null, so querying and folder building need the Position
        /// constructor.
        /// </summary>
        public Instances()
            : base(null)
        {
        }

        public Instances(Position position)
            : base(position)
        { }


        #endregion

        public override void LoadMainList()
        {
            // Before the first query, entries already in memory are dropped so the loaded rows are
            // not added alongside them.
            if (!mainListLoaded && this.Count > 0)
                Clear();

            base.LoadMainList();
        }

        protected override List<Instance> getTable()
        {
            List<Instance> entries = Connection.Query<Instance>(
                "SELECT * FROM " +
                "Instance " +
                "WHERE ElevationId = ?",
                ParentObject.ID);

            return entries;
        }

        public override void AddNewEntry(Instance input)
        {
            //Folder created automatically by DatabaseObjectList
            base.AddNewEntry(input);
        }

        /// <summary>
        /// Creates the InstancePicture and Additional subfolders on each call; e.g. position folder
        /// P and GUID g give P/g, under which Comments puts P/g/Additional/&lt;comment GUID&gt;.
        /// </summary>
        protected override string getFolderForEntry(AdvDatabaseObjectListItem entry)
        {
            string basePath = (ParentObject as Position).Folder + "/" + entry.GUID;
            if (!fileSystem.DirectoryExists(basePath + "/InstancePicture"))
                fileSystem.CreateDirectory(basePath + "/InstancePicture");

            if (!fileSystem.DirectoryExists(basePath + "/Additional"))
                fileSystem.CreateDirectory(basePath + "/Additional");

            return basePath;
        }

        private void ClearAll()
        {
            for (int i = Count - 1; i >= 0; i--)
                DeleteEntry(i);

            this.Clear();
        }

        /// <summary>
        /// Generates new instances for the parent position.
        /// Wall sections are cloned from the first instance.
        /// </summary>
        /// <param name="numberOf">Number of instances to generate</param>
        public void GenerateNewInstances(int numberOf)
        {
            Position pos = ParentObject as Position;

            for (int i = 0; i < numberOf; i++)
            {
                Instance instance = new Instance();
                // The GUID must be set before AddNewEntry, which builds the folder from it; the
                // fields set after the insert are written by a later Save.
                instance.GUID = GUIDGenerator.GetNewGUID();
                this.AddNewEntry(instance);
                instance.ElevationId = pos.ID;
                instance.InstanceState = Instance.State.New;
                instance.FromLogiKal = false;

                // Dimensions are made from the position's coordinates, then the new instance's
                // wall-section list is loaded.
                instance.PositionDimensions.GenerateNewPositionDimensions(instance, pos.DimensionCoordinates);
                instance.WallSections.Load();

                if (pos.Instances.Count >= 1) // clone wallsections only after first position
                {
                    // Sections come from the first entry of the position's instance list, and each
                    // copied section's SelectedWallSection is reset to -1.
                    pos.Instances[0].CloneWallSections(instance);

                    foreach (WallSection wll in instance.WallSections)
                        wll.SelectedWallSection = -1;
                }
            }
        }

        public override void DeleteEntry(int index)
        {
            Instance delInstance = this[index];
            // Children go first, each through its own list, so their rows and, for comments, their
            // folders are removed; then the base deletes the instance folder, row and entry.
            for (int i = delInstance.PositionDimensions.Count - 1; i >= 0; i--)
                delInstance.PositionDimensions.DeleteEntry(i);

            for (int i = delInstance.WallSections.Count - 1; i >= 0; i--)
                delInstance.WallSections.DeleteEntry(i);

            for (int i = delInstance.Comments.Count - 1; i >= 0; i--)
                delInstance.Comments.DeleteEntry(i);

            base.DeleteEntry(index);
        }

        private int CountLockedInstances()
        {
            return 0;
        }

        /// <summary>
        /// Returns a 1-based position among non-deleted entries: for states Deleted, New, Changed,
        /// the third entry gives 2. An instance that is not found, or is itself Deleted, gives the
        /// total undeleted count.
        /// </summary>
        public int GetIndexInUndeletedInstances(Instance instance)
        {
            int count = 0;

            for (int i = 0; i < Count; i++)
            {
                if (this[i].InstanceState == Instance.State.Deleted)
                    continue;

                count++;

                if (this[i].GUID == instance.GUID)
                    return count;
            }

            return count;
        }


        public int CountUndeletedInstances()
        {
            int result = 0;

            for (int i = 0; i < Count; i++)
            {
                if (this[i].InstanceState == Instance.State.Deleted)
                    continue;

                result++;
            }

            return result;
        }

        public int CountLocked
        {
            get { return CountLockedInstances(); }
        }

        private int CountInactiveInstances()
        {
            return 0;
        }

        public int CountInactive
        {
            get { return CountInactiveInstances(); }
        }

        public override bool Save()
        {
            // Each instance is stamped with the position ID and its three sublists are saved, with
            // their results ignored, before the base saves the instances.
            foreach (Instance instance in this)
            {
                instance.ElevationId = ParentObject.ID;
                instance.WallSections.Save();
                instance.Comments.Save();
                instance.PositionDimensions.Save();
            }

            return base.Save();
        }
    }
}
