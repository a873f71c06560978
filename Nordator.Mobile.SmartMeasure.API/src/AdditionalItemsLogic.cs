/*
 * Creates text or picture comments on an instance, writes the sketch XML and preview image for the
 * newest comment, and marks edits on the project. CreateComment sets NewComment and saves the
 * instance's comments. SetImage must run after it, because it reads NewComment's GUID and Folder.
 * CommentEdited and SketchEdited act on the comment passed to SetSelectedComment. After ResetData,
 * any call that uses the project or the instance fails.
 */
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Mobile.Components;
using Nordator.Mobile.SmartMeasure.Data;
using static Nordator.Mobile.SmartMeasure.Data.Comments;
using System;

namespace Nordator.Mobile.SmartMeasure.API
{
    /// <summary>
    /// Receives the image path of a sketch once SetImage has written its XML.
    /// </summary>
    public interface IAdditionalView
    {
        void SetPicture(string path);
    }

    public class AdditionalItemsLogic
    {
        #region Fields
        /// <summary>
        /// Set only through SetSelectedComment; CommentEdited and SketchEdited need it to be
        /// non-null.
        /// </summary>
        private Comment _selectedComment;

        /// <summary>
        /// Result of the latest CreateComment; SetImage writes into this comment's folder.
        /// </summary>
        private Comment _newComment;

        private Project _project;

        private Instance _instance;

        private IAdditionalView _additionalView;
        #endregion

        #region Properties

    
        public Comment SelectedComment
        {
            get { return _selectedComment; }
        }

   
        public Comment NewComment
        {
            get { return _newComment; }
        }

      
        public Instance Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the references as given, without checks; the instance must be non-null before
        /// CreateComment runs.
        /// </summary>
        public AdditionalItemsLogic(Project project, Instance instance, IAdditionalView addView)
        {
            this._project = project;

            this._instance = instance;

            this._additionalView = addView;
        }
        #endregion

        #region Methods
        ///<summary>
        /// Create new Comment or Sketch
        /// </summary>
        /// <param name="type"> Comment Type </param>
        public void CreateComment(CommentType type)
        {
            // An empty GUID takes the branch that generates a new GUID for a picture comment; a
            // text comment ignores the GUID.
            this.CreateComment(type, string.Empty);
        }

        ///<summary>
        /// Create new Comment or Sketch with given GUID
        /// </summary>
        /// <param name="type"> Comment Type </param>
        /// <param name="currentGUID"> GUID </param>
        public void CreateComment(CommentType type, string currentGUID)
        {
            // Only a Picture (sketch) comment can take a given GUID; a blank or whitespace GUID gets a new
            // one.
            if (type == CommentType.Picture)
            {
                if (string.IsNullOrWhiteSpace(currentGUID))
                {
                    this._newComment = this._instance.Comments.CreateNewComment(this._instance, CommentType.Picture);
                }
                else
                {
                    this._newComment = this._instance.Comments.CreateNewComment(this._instance, CommentType.Picture, currentGUID);
                }

            }
            else
            {
                this._newComment = this._instance.Comments.CreateNewComment(this._instance, CommentType.Text);
            }

            this._newComment.PreviewText = string.Empty;

            // Saves the whole comment collection, so the new comment is stored before any sketch
            // is written for it.
            this._instance.Comments.Save();
        }

        public void SetImage(string identity)
        {
            this.SetImage(identity, null);
        }

        public void SetImage(ResizableObjectData data)
        {
            this.SetImage(string.Empty, data);
        }

        /// <summary>
        /// With data, the sketch gets a fresh random ImageGUID and carries the resizable object,
        /// and no file is copied; without data, the identity becomes the ImageGUID. Either way the
        /// XML is named after the comment, e.g. folder F and GUID G give "F/G.xml".
        /// </summary>
        private void SetImage(string identity, ResizableObjectData data)
        {
            var sketch = new SketchXML();
            // Sharing the comment's GUID ties the sketch XML to that comment.
            sketch.GUID = this.NewComment.GUID;
            if (data != null)
            {
                sketch.ImageGUID = Guid.NewGuid().ToString();
                sketch.ResizableObject = data;
            }
            else
            {
                sketch.ImageGUID = identity;
                // The picture is the comment's first preview image.
                DependencyFactory.Instance.GetDependency<IFileSystem>().CopyFile(sketch.ImagePath, this.NewComment.Folder + "/" + this.NewComment.ImagePrev);
            }
            sketch.SaveToXML(string.Format("{0}/{1}.xml", this.NewComment.Folder, this.NewComment.GUID));

            this._additionalView.SetPicture(sketch.ImagePath);
        }

        ///<summary>
        /// Reset Data
        /// </summary>
        public void ResetData()
        {
            // Only the project and instance are dropped; the new and selected comments stay
            // referenced.
            this._project = null;

            this._instance = null;
        }

        ///<summary>
        /// Set selected comment
        /// </summary>
        /// <param name="comment"> Selected Comment </param>
        public void SetSelectedComment(Comment comment)
        {
            this._selectedComment = comment;
        }

        public void SetProjectHasChanges(bool hasChanges)
        {
            // Throws NullReferenceException once ResetData has cleared the project.
            this._project.HasChanges = hasChanges;   
        }

        /// <summary>
        /// Marks the project changed and stamps the local time on the selected comment; unlike
        /// SketchEdited, it does not save the comments.
        /// </summary>
        public void CommentEdited()
        {
            this.SetProjectHasChanges(true);

            this._selectedComment.Date = DateTime.Now;
        }

        /// <summary>
        /// Each call gives the selected comment a new VersionGUID, flags it edited and the project
        /// changed, then saves the comment collection.
        /// </summary>
        public void SketchEdited()
        {
            this._selectedComment.Edited = true;

            this._selectedComment.VersionGUID = GUIDGenerator.GetNewGUID();

            this.SetProjectHasChanges(true);

            this._instance.Comments.Save();
        }
        #endregion
    }
}
