/*
 * Represents one measured position of a project as a database list item that owns three persisted
 * sub-lists (Instances, ArticleInfos, DimensionCoordinates) and an in-memory Documents list; the
 * constructor makes this position the parent of each. Picture files sit under the position's
 * Folder in a PositionPicture subfolder and are named from the GUID with a _main.png or _white.png
 * suffix. Clone first registers the copy with the target project's Positions list. It then copies
 * the coordinates, the two picture files and the first instance, in that order, because each later
 * step reads what an earlier one set on the clone.
 */
using SQLite.Net.Attributes;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Database;
using System.IO;
using System.Xml.Serialization;
using Nordator.Framework.Common;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class Position : AdvDatabaseObjectListItem
    {
        #region Members

        /// <summary>
        /// Filled from the owning project's ID; the property is indexed so positions can be queried
        /// by project.
        /// </summary>
        private int projectID;
        private string _posNo = string.Empty;
        private string baseColor = string.Empty;
        private string windowColor = string.Empty;
        private string system = string.Empty;
        private string drawing = string.Empty;
        /// <summary>
        /// Starts as true for every new object until a caller sets it otherwise.
        /// </summary>
        private bool isOldPosition = true;
        private float scaleFactor;
        private float imageHeight;
        private float imageWidth;
        private string description = string.Empty;
        /// <summary>
        /// Each new object gets its own GUID at construction; the property getter below replaces a
        /// null value with a fresh one.
        /// </summary>
        private string losGUID = GUIDGenerator.GetNewGUID();
        private string templateGUID = string.Empty;
        private bool isNewCreated;
        private string createTime = string.Empty;
        private bool isArchedorSlanced;
        private bool isFreeCreated;
        private bool hasAlignedProfiles = false;
        private DimensionCoordinates coordinates;
#endregion

        #region IgnoreMembers

        /// <summary>
        /// XmlIgnore only keeps isDoor out of XML serialization; without the SQLite Ignore
        /// attribute it is still stored as a table column.
        /// </summary>
        [XmlIgnore]
        public bool isDoor { get; set; }

        /// <summary>
        /// SQLite Ignore keeps the sub-list out of the Position table; its rows are stored in their
        /// own tables through GetSubLists.
        /// </summary>
        [Ignore]
        public Instances Instances { get; set; }

        [XmlIgnore]
        [Ignore]
        public PositionDocuments Documents { get; set; }

        public bool IsFArchedOrSlanced
        {
            get { return isArchedorSlanced; }
            set { isArchedorSlanced = value; }
        }

        public bool IsFreeCreated
        {
            get { return isFreeCreated; }
            set { isFreeCreated = value; }
        }

        [XmlIgnore]
        public string CreateTime
        {
            get { return createTime; }
            set { createTime = value; }
        }

        [XmlIgnore]
        public PositionState PositionState { get; set; }

        public bool HasAlignedProfiles
        {
            get { return hasAlignedProfiles; }
            set { hasAlignedProfiles = value; }
        }

        [XmlIgnore]
        [Ignore]
        public ArticleInfos ArticleInfos { get; set; }

        [XmlIgnore]
        [Ignore]
        public DimensionCoordinates DimensionCoordinates
        {
            get { return coordinates; }
            set { coordinates = value; }
        }

        public bool InsideView { get; set; }

        [XmlIgnore]
        public float ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        [XmlIgnore]
        public float ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [XmlIgnore]
        public float ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }

        [XmlIgnore]
        public bool IsOldPosition
        {
            get { return isOldPosition; }
            set { isOldPosition = value; }
        }

        public string TemplateGuid
        {
            get { return templateGUID; }
            set { templateGUID = value; }
        }

        public bool IsNewCreated
        {
            get { return isNewCreated; }
            set { isNewCreated = value; }
        }

        public string PosNo
        {
            get { return _posNo; }
            set { _posNo = value; }
        }

        public string LosGUID
        {
            get 
            {
                // A null value, for example from an explicit set, is replaced lazily so callers
                // never read null here.
                if (losGUID == null)
                    losGUID = GUIDGenerator.GetNewGUID();
                return losGUID;
            }
            set { losGUID = value; }
        }

        #region IgnoreMembers

        [XmlIgnore]
        [Ignore]
        public int Count
        {
            // Counts the measurements (Instance entries) only, not coordinates or articles.
            get { return Instances.Count; }
        }

        [XmlIgnore]
        [Ignore]
        public string TotalDimensions
        {
            get
            {
                // Joins the default values of the total-width and total-height coordinates, so
                // defaults "1200" and "800" give "1200x800".
                return DimensionCoordinates[DimensionCoordinates.GetTotalWidthIndex(true)].DefaultValue + "x" +
                         DimensionCoordinates[DimensionCoordinates.GetTotalHeightIndex(true)].DefaultValue;
            }
        }

        [XmlIgnore]
        [Ignore]
        public string ImageFileMain
        {
            get { return GetImageFile(true); }
        }

        [XmlIgnore]
        [Ignore]
        public string ImageFileWhite
        {
            get { return GetImageFile(false); }
        }

        #endregion

        public string GetImageFile(bool colored)
        {
            // Combines the installation path, the entry folder and PositionPicture, then appends
            // "/" and the GUID; for GUID "abc" and colored true the result ends in
            // PositionPicture/abc_main.png.
            string filePath = Path.Combine(fileSystem.Pathes.InstallationPath, Folder, "PositionPicture");
            filePath += "/"+GUID + (colored ? "_main.png" : "_white.png");
            return filePath;
        }

        #endregion

        [XmlIgnore]
        public string BaseColor
        {
            get { return baseColor; }
            set { baseColor = value; }
        }


        [XmlIgnore]
        public string WindowColor
        {
            get { return windowColor; }
            set { windowColor = value; }
        }


        [XmlIgnore]
        public string System
        {
            get { return system; }
            set { system = value; }
        }

        [XmlIgnore]
        public string Drawing
        {
            get { return drawing; }
            set { drawing = value; }
        }

        [Indexed]
        [XmlIgnore]
        public int ProjectID
        {
            get { return projectID; }
            set { projectID = value; }
        }

        [XmlIgnore]
        [Ignore]
        public Project ParentProject { get; set; }

        #region Methods

        public Position()
        {
            // Every sub-list is created with this object as its parent, so a fresh Position is
            // never left with null lists.
            Instances = new Instances(this);
            coordinates = new DimensionCoordinates(this);
            ArticleInfos = new ArticleInfos(this);
            PositionState = PositionState.None;
            Documents = new PositionDocuments(this);
        }

        public void SetParentProject(Project project)
        {
            ParentProject = project;
        }

        protected override void loadSubLists()
        {
            // The base loads the sub-lists first, so the instances exist before the position's
            // InsideView value is pushed onto each of them.
            base.loadSubLists();
            foreach (var entry in Instances)
            {
                entry.InsideView = InsideView;
            }
        }


        public override IDatabaseList[] GetSubLists()
        {
            // Documents is not part of this array.
            return new IDatabaseList[] { Instances, ArticleInfos ,coordinates};
        }

        public Instance CreateNewMeasurement()
        {
             // The new measurement gets a fresh GUID and points back to this position through
             // ElevationId, which is the position's current ID.
             Instance instance = new Instance();
             instance.GUID = GUIDGenerator.GetNewGUID();
             instance.ElevationId = this.ID;
             Instances.AddNewEntry(instance);
            return instance;
        }


        #region Cloning

        private void CloneFolders(Project project,Position clone)
        {
            // Paths are built from Folder, the PositionPicture subfolder and the GUID with the
            // same suffixes as GetImageFile; the colored and white pictures are both copied under
            // the clone's GUID.
            string main = this.Folder + "/PositionPicture/" + this.GUID + "_main.png";
            string mainClone = clone.Folder + "/PositionPicture/" + clone.GUID + "_main.png";
            string white = this.Folder + "/PositionPicture/" + this.GUID + "_white.png";
            string whiteClone = clone.Folder + "/PositionPicture/" + clone.GUID + "_white.png";
            fileSystem.CopyFile(main, mainClone);
            fileSystem.CopyFile(white, whiteClone);
        }

        private void CloneInstances(Position clone)
        {
            // The clone's list is replaced so it cannot share the source's Instance objects.
            clone.Instances = null;
            clone.Instances = new Instances(clone);

            // Only the first instance is copied; a source without instances gives a clone without
            // them.
            for (int i = 0; i < 1 && i < Instances.Count; i++)
            {

                Instance newInstance = new Instance();

                // The copy is reset to a new state: fresh GUID, no comments, state New, no
                // location picture and ID -1, and it is linked to the clone through clone.ID.
                newInstance.GUID = GUIDGenerator.GetNewGUID();
                newInstance.Comments.Clear();
                newInstance.InstanceState = Instance.State.New;
                newInstance.LocationPictureGUID = string.Empty;
                newInstance.ID = -1;
                newInstance.ElevationId = clone.ID;

                // The new instance is added and saved before the dimensions and wall sections are
                // copied into it from the source instance.
                clone.Instances.AddNewEntry(newInstance);
                clone.Instances.Save();
                newInstance.WallSections = new WallSections(newInstance);
                // Depends on CloneDimensions having already given the clone its own
                // DimensionCoordinates, which Clone guarantees by calling it first.
                Instances[i].CloneDimensions(newInstance, clone.DimensionCoordinates);
                Instances[i].PositionDimensions.Save();
                Instances[i].CloneWallSections(newInstance);
                Instances[i].WallSections.Save();
            }
        }
                
        private void CloneDimensions(Position clone)
        {
            // The clone receives a new, empty coordinate list, and each source coordinate is
            // passed the clone through its own Clone method.
            clone.DimensionCoordinates = new DimensionCoordinates(clone);
            for (int i = 0; i < coordinates.Count; i++)
                coordinates[i].Clone(clone);
        }

        #endregion


        public Position Clone(string Name, Project project)
        {
            // Starts from the base copy, then explicitly sets BaseColor, a fresh GUID, the given
            // name as PosNo and ID -1, so the clone does not share its identity with the source.
            Position clone = (Position)Clone(project);

            clone.BaseColor = BaseColor;
            clone.GUID = GUIDGenerator.GetNewGUID();
            clone.PosNo = Name;
            clone.ID = -1;
            // The clone is registered with the target project before ProjectID is set, and before
            // the steps that read clone.Folder and clone.ID run.
            project.Positions.AddNewEntry(clone);
            clone.ProjectID = project.ID;

            CloneDimensions(clone);
            CloneFolders(project, clone);
            CloneInstances(clone);
            // The clone's coordinates are saved last, after the instance copies have been built
            // against them.
            clone.DimensionCoordinates.Save();
            return clone;
        }

        public float GetImageAspectRatio()
        {
            // Uses float division, so 1200 / 800 gives 1.5, while a height of 0 gives Infinity (or
            // NaN when the width is also 0) instead of an exception.
            return imageWidth / imageHeight;
        }
              
        #endregion
    }
}
