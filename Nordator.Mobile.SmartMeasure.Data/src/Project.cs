/*
 * Keeps one project's own fields together with its positions, line infos and picture upload
 * states, each list created in the constructor and bound to this project. Writing ProjectState or
 * UploadState goes through a private setter that stores the value and then raises the matching
 * change event. Only positions and line infos are handed out as sub-lists, so only they are loaded
 * and saved with the project. The counting methods walk positions and their instances as they are
 * in memory.
 */
using System;
using System.Linq;
using SQLite.Net.Attributes;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Database;
using System.Xml.Serialization;

namespace Nordator.Mobile.SmartMeasure.Data
{
    /// <summary>
    /// A measuring project with its positions, upload state and change events.
    /// </summary>
    public class Project : AdvDatabaseObjectListItem
    {

        #region Members

        private int positionID;
        private string name = string.Empty;
        /// <summary>
        /// A field initializer does not run the property setter, so no ProjectStateChanged fires
        /// for this starting value.
        /// </summary>
        private ProjectState projectState = ProjectState.New;
        private string lastUpdate =string.Empty;
        private string lastUpload=string.Empty;
        /// <summary>
        /// Without an initializer this starts at the enum's default value, and no
        /// UploadStateChanged fires for it.
        /// </summary>
        private UploadState uploadState;
        private Positions positions;
        /// <summary>
        /// This is a stored number, not worked out from the positions; Projects.PartialLoad sets it
        /// to Positions.Count after loading them.
        /// </summary>
        private int count;
        private bool hasChanges;
        private bool _doUploadComplete = true;
#endregion

        #region IgnoreMembers

        [XmlIgnore]
        public bool IsDemoProject
        {
            get
            {
                // These two fixed GUIDs mark the demo projects; any other GUID is a normal
                // project.
                if (GUID == "{B0AC5B90-4305-4CFD-AD87-4863C96AC228}" ||
                     GUID == "{945F8941-7996-4D0B-B9AB-0795A96CE60D}")
                    return true;

                return false;

            }
        }

        [XmlIgnore]
        public float Version { get; set; }

        public bool DoUploadComplete
        {
            get { return _doUploadComplete; }
            set { _doUploadComplete = value; }
        }

        [XmlIgnore]
        public int PositionID
        {
            get { return positionID; }
            set { positionID = value; }
        }

        [XmlIgnore]
        public bool HasChanges
        {
            get { return hasChanges;}
            set { hasChanges = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlIgnore]
        [Ignore]
        public LosInfos LosInfos { get; set; }

        [XmlIgnore]
        [Ignore]
        public PictureUploadStates PictureUploadStates { get; set; }


        private void SetUploadState(UploadState state)
        {
            uploadState = state;
            // The event fires only when there are subscribers; it runs on the caller's thread
            // while setting the value.
            if (UploadStateChanged != null)
            {
                UploadStateChanged(state);
            }
        }

        private void SetProjectState(ProjectState state)
        {
            projectState = state;
            if (ProjectStateChanged != null)
            {
                // The field is assigned before the event is raised, so a handler reading the
                // ProjectState property sees the same value as its argument.
                ProjectStateChanged(projectState);
            }
        }

        [XmlIgnore]
        public ProjectState ProjectState
        {
            get { return projectState; }
            // Every set raises ProjectStateChanged, even if the value is the same.
            set
            {
                SetProjectState(value);
            }
        }

        [XmlIgnore]
        public string LastUpload
        {
            get { return lastUpload; }
            set { lastUpload = value; }
        }

        [XmlIgnore]
        public string LastUpdate
        {
            get { return lastUpdate; }
            set { lastUpdate = value; }
        }

        [XmlIgnore]
        public UploadState UploadState
        {
            get { return uploadState; }
            // Like ProjectState, every set raises UploadStateChanged, even when the value does not
            // change.
            set
            {
                SetUploadState(value);
            }
        }

        [Ignore]
        public Positions Positions
        {
            get { return positions; }
            set { positions = value; }
        }

        [XmlIgnore]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        [XmlIgnore]
        public DateTime ImportDate { get; set; }

        public string WebserviceGUID { get; set; }

        public event Action<UploadState> UploadStateChanged;
        public event Action<ProjectState> ProjectStateChanged;
#endregion

        #region Methods
        /// <summary>
        /// The lists start empty and are filled only by a later load, so code can use them at once
        /// without null checks.
        /// </summary>
        public Project()
        {
            positions = new Positions(this);
            LosInfos = new LosInfos(this);
            PictureUploadStates = new PictureUploadStates(this);
        }
        public Position CreateNewPosition()
        {
            Position position = new Position();
            position.GUID = GUIDGenerator.GetNewGUID();
            // ProjectID takes this project's ID at the moment of the call, so a project without a
            // stored ID passes its current, unsaved ID to the position.
            position.ProjectID = ID;
            positions.AddNewEntry(position);
            return position;
        }
        public override IDatabaseList[] GetSubLists()
        {
            // PictureUploadStates is not listed, so it is not loaded or saved with the project.
            return new IDatabaseList[] { positions, LosInfos };
        }

        /// <summary>
        /// Counts picture comments plus one for every instance that has its own picture; two
        /// picture comments on a pictured instance give 3.
        /// </summary>
        public int GetPictureCount()
        {
            int counter = 0;
            foreach (Position pos in Positions)
            {
                foreach (Instance inst in pos.Instances)
                {
                    foreach (Comment comment in inst.Comments)
                    {
                        if (comment.CommentType == Comments.CommentType.Picture)
                        {
                            counter++;
                        }
                    }

                    if (inst.HasPicture)
                    {
                        counter++;
                    }
                }
            }
            return counter;
        }

        public int GetInstanceCount()
        {
            // Nothing is loaded here, so a position whose instances are not in memory adds 0 to
            // the total.
            int counter = 0;
            foreach (var item in Positions)
                counter += item.Instances.Count;

            return counter;
        }

        private void FitNumbersOfPositions(Positions thisPositions, Positions revertPositions)
        {

            // Removes trailing positions until this list is no longer than the other list; a
            // shorter list is left as it is.
            if (thisPositions.Count > revertPositions.Count)
            {
                // With 5 positions here and 3 in the other list, entries 4 and then 3 are deleted,
                // leaving 3; going from the end keeps the remaining indexes valid.
                for (int i = thisPositions.Count - 1; i > revertPositions.Count - 1; i--)
                {
                    thisPositions.DeleteEntry(i);
                }
            }

        }
        #endregion

    }
}
