/*
 * Models comments attached to an instance: either a text body stored as an RTF file, or a picture
 * with a JPEG preview, each optionally with an XML design file. Comment rows are linked to their
 * instance through ElevationId and keep their files in a folder named after their GUID under the
 * instance's Additional folder. Comments loads, creates, clones and saves these rows. Creating or
 * cloning inserts the row through AddNewEntry, which also sets the entry's Folder and creates the
 * directory. CommentDesignXML holds a list of RowDesign rows, each with checkbox flags.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Nordator.Mobile.Components;
using Nordator.Mobile.Components.Database;
using SQLite.Net.Attributes;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public class Comment : AdvDatabaseObjectListItem
    {
        #region Members
        Comments.CommentType typ;
        string sketchXMLPath = string.Empty;
        string previewText = string.Empty;
        #endregion

        #region Constructor
        public Comment()
        {
            // -1 means no instance yet; CreateNewComment, CloneComment and Comments.Save set it to
            // the instance ID.
            ElevationId = -1;
            FilePath = string.Empty;
            VersionGUID = GUIDGenerator.GetNewGUID();
        }
        #endregion

        /// <summary>
        /// Comments have no sublists, so loading them only clears Edited in memory, once per item
        /// because LoadSubLists guards with its flag.
        /// </summary>
        protected override void loadSubLists()
        {
            Edited = false;
        }

        #region Properties
        public string VersionGUID { get; set; }

        [IndexedAttribute]
        [XmlIgnore]
        public int ElevationId { get; set; }

        [XmlIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// Not a database column; derived from GUID and type, e.g. GUID g gives g_prev.jpg for a
        /// picture and g.rtf for text.
        /// </summary>
        [Ignore]
        [XmlIgnore]
        public string FileName
        {
            get
            {
                if (CommentType == Comments.CommentType.Picture)
                    return GUID + "_prev.jpg";
                else
                    return GUID + ".rtf";
            }
        }

        [Ignore]
        [XmlIgnore]
        public string ImagePrev
        {
            get
            {
                return GUID + "_prev.jpg";
            }
        }

        [XmlIgnore]
        public string ImagePreview { get; set; }

        [XmlIgnore]
        public string XmlPath
        {
            get { return sketchXMLPath; }
            set { sketchXMLPath = value; }
        }

        [Ignore]
        [XmlIgnore]
        public string XmlFileName
        {
            // Picture comments use their GUID with .xml, while every text comment uses the fixed
            // name design.xml inside its own folder.
            get
            {
                if (CommentType == Comments.CommentType.Picture)
                    return GUID + ".xml";
                else
                    return "design.xml";
            }
        }

        public DateTime Date { get; set; }

        public bool Edited { get; set; }

        public string PreviewText
        {
            get { return previewText; }
            // Every assignment, even of the same text, gives the comment a new VersionGUID.
            set
            {
                previewText = value;
                VersionGUID = GUIDGenerator.GetNewGUID();
            }
        }

        public Comments.CommentType CommentType { get; set; }
        #endregion
    }

    public class RowDesign
    {
        #region Members
        bool hasCheckbox = false;
        bool checkboxChecked = false;
        #endregion

        #region Constructor
        public RowDesign()
        {

        }
        #endregion

        #region Properties
        public bool HasCheckbox
        {
            get { return hasCheckbox; }
            set { hasCheckbox = value; }
        }

        public bool CheckboxChecked
        {
            get { return checkboxChecked; }
            set { checkboxChecked = value; }
        }
        #endregion
    }

    public class CommentDesignXML
    {
        #region Members
        List<RowDesign> rows;
        #endregion

        #region Constructor
        public CommentDesignXML()
            : base()
        {
            rows = new List<RowDesign>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// No setter: the list made in the constructor is the only one and is filled in place.
        /// </summary>
        public List<RowDesign> Rows
        {
            get { return rows; }
        }
        #endregion
    }

    public class Comments : AdvDataBaseObjectList<Comment>
    {
        #region Enums
        public enum CommentType
        {
            Text = 0,
            Picture
        }
        #endregion

        #region Constructor
        public Comments(Instance instance)
            : base(instance)
        {
        }
        #endregion

        /// <summary>
        /// Built from the parent instance's folder, e.g. instance folder F and comment GUID g give
        /// F/Additional/g; the parent must be an Instance.
        /// </summary>
        protected override string getFolderForEntry(AdvDatabaseObjectListItem entry)
        {
            return (ParentObject as Instance).Folder + "/Additional/" + entry.GUID;
        }

        /// <summary>
        /// VersionGUID is selected after PreviewText, so the stored version replaces the one the
        /// PreviewText setter makes while the row is read.
        /// </summary>
        protected override List<Comment> getTable()
        {
            List<Comment> entries = Connection.Query<Comment>(
                "SELECT " +
                "ElevationId, " +
                "ImagePreview, " +
                "XmlPath, " +
                "Date, " +
                "PreviewText, " +
                "VersionGUID, " +
                "CommentType, " +
                "GUID, " +
                "ID, " +
                "FilePath, " +
                "Edited " +
                "FROM Comment " +
                "WHERE ElevationId = ?",
                ParentObject.ID);

            return entries;
        }

        /// <summary>
        /// All fields are set before AddNewEntry, so the inserted row already holds them and the
        /// folder is built from the given GUID; the comment is appended to the end of the list.
        /// </summary>
        public Comment CreateNewComment(Instance instance, CommentType type, string GUID)
        {
            Comment com = new Comment();
            com.ElevationId = instance.ID;
            com.GUID = GUID;
            com.CommentType = type;
            com.Date = DateTime.Now;

            AddNewEntry(com);

            return com;
        }

        public Comment CreateNewComment(Instance instance, CommentType type)
        {
            return CreateNewComment(instance, type, GUIDGenerator.GetNewGUID());
        }

        /// <summary>
        /// Copies a comment into this list's parent instance under a new GUID, copying its files
        /// from the source folder into the clone's folder; the source comment is not changed.
        /// </summary>
        public Comment CloneComment(Comment com)
        {
            Comment cloned = new Comment();
            cloned.ElevationId = ParentObject.ID;
            cloned.GUID = GUIDGenerator.GetNewGUID();
            cloned.CommentType = com.CommentType;
            cloned.Date = DateTime.Now;
            // Assigning PreviewText also gives the clone a fresh VersionGUID.
            cloned.PreviewText = com.PreviewText;
            cloned.FilePath = com.FilePath;

            // The clone's directory must exist before the copies below; AddNewEntry later sets
            // Folder to this same path.
            fileSystem.ForceDirectories(getFolderForEntry(cloned));
            string exportPath = getFolderForEntry(cloned) + "/" + cloned.ImagePrev;
            // Only picture comments have a preview image to copy.
            if (cloned.CommentType == CommentType.Picture)
                fileSystem.CopyFile(com.Folder + "/" + com.ImagePrev, exportPath, false);

            // Only text comments have a separate RTF body to copy; the clone's text is its own.
            if (cloned.CommentType == CommentType.Text)
            {
                exportPath = getFolderForEntry(cloned) + "/" + cloned.FileName;
                fileSystem.CopyFile(com.Folder + "/" + com.FileName, exportPath, false);
                // A text clone points at its copied RTF file, while a picture clone keeps the
                // source's FilePath.
                cloned.FilePath = exportPath;
            }

            string comXmlPath = com.Folder + "/" + com.XmlFileName;
            string cloneXmlPath = getFolderForEntry(cloned) + "/" + cloned.XmlFileName;
            // The design file is optional and is copied only if the source has one.
            if (fileSystem.FileExists(comXmlPath))
                fileSystem.CopyFile(comXmlPath, cloneXmlPath, false);

            AddNewEntry(cloned);

            return cloned;
        }

        public override bool Save()
        {
            // Stamps every comment with the parent's current ID before base Save writes the rows;
            // base Save returns false and writes nothing if a transaction is already open.
            foreach (Comment comment in this)
                comment.ElevationId = ParentObject.ID;

            return base.Save();
        }
    }
}
