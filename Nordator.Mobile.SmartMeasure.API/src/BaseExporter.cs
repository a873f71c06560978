/*
 * Prepares a project for upload. ExportData scales each instance's picture geometry by imageScale
 * and rebuilds the project's folder under the upload folder. It then copies location pictures and
 * comment attachments into that folder and writes the project XML. Afterwards it scales the
 * geometry back and, for projects below version 10, zips the folder into an archive in the upload
 * folder. Subclasses supply CompressImage, which does the picture scaling, and may override
 * ExportAdditionalImages or ExportData. Zipping is serialized through a lock shared by all
 * exporters, and ProjectZipped is raised at the end of ExportData whether or not a zip was made.
 */
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common.IO.Zip;
using Nordator.Mobile.SmartMeasure.Data;
using static Nordator.Mobile.SmartMeasure.Data.Comments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Nordator.Mobile.SmartMeasure.API
{
    public abstract class BaseExporter : IDisposable {
        private enum InputState { Projects, Positions, Instances }
        private static readonly IFileSystem _fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();

        /// <summary>
        /// Static, so one lock serializes zipping across every exporter instance; being public,
        /// other code can take the same lock too.
        /// </summary>
        public static object lockObject = new object();
        /// <summary>
        /// Shared by all exporter instances and reassigned by every constructor call.
        /// </summary>
        private static IZipUtils zip;

        /// <summary>
        /// Collects the LocationPictureGUID of each exported location picture; entries build up
        /// across exports on the same exporter.
        /// </summary>
        private List<string> instanceNameList;
        /// <summary>
        /// Applied both to instance geometry before the XML is written and as the compression scale
        /// for location pictures, so XML coordinates match the scaled picture; additional comment
        /// pictures use full scale 1 instead.
        /// </summary>
        protected float imageScale;

        public BaseExporter()
        {
            instanceNameList = new List<string>();
            zip = DependencyFactory.Instance.GetDependency<IZipUtils>();
        }

        /// <summary>
        /// compress the given file to jpeg and save with the given imageScale
        /// </summary>
        /// <param name="inputFile">input path</param>
        /// <param name="outputFile">output path</param>
        /// <param name="imageScale">scale Level between 0 and 1 where 1 is full scale</param>
        public abstract void CompressImage(string inputFile, string outputFile, float imageScale);
        /// <summary>
        /// included the images in these message to send to server
        /// </summary>
        private bool exportWithImages = true;

        

        public void ZipToFile(string DestinationPath, string FromPath, string ArchiveName)
        {
            lock (lockObject)
            {
                // With DestinationPath "up" and ArchiveName "abc" the target is
                // <InstallationPath>/up/abc.zip; any existing archive is deleted before the
                // directory is zipped into it.
                string filePath = Path.Combine(_fileSystem.Pathes.InstallationPath, DestinationPath, ArchiveName + ".zip");
                _fileSystem.DeleteFile(filePath);
                zip.ZipDirectory(FromPath, filePath);
            }
        }

        public event Action<Project> ProjectZipped;

        private void ExportXml(Project project)
        {
            if (project == null)
            {
                return;
            }

            // Writes <upload>/<GUID>/<GUID>.xml, creating the project folder if it does not exist
            // yet.
            string projectFolder = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder(), project.GUID);
            if (!_fileSystem.DirectoryExists(projectFolder))
            {
                _fileSystem.CreateDirectory(projectFolder);
            }
            // From here projectFolder holds the full XML file path, not the folder.
            projectFolder = Path.Combine(projectFolder, project.GUID + ".xml");
            XmlInterface.SaveProject(project, projectFolder);
        }

        private void ExportImage(Project project, Position position, Instance instance)
        {
            // The source is <pictures>/<LocationPictureGUID>.jpg; an instance without that file
            // exports no location picture.
            string instancePath = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetPicturesFolder(), instance.LocationPictureGUID + ".jpg");
            if (_fileSystem.FileExists(instancePath))
            {
                string instanceFileCopy = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder(), project.GUID, "Pictures");
                string instancePathCopy = Path.Combine(instanceFileCopy, instance.LocationPictureGUID + ".jpg");
                if (!_fileSystem.DirectoryExists(instanceFileCopy))
                {
                    _fileSystem.CreateDirectory(instanceFileCopy);
                }
                // Because ExportData wipes the upload folder first, an existing copy can only come
                // from this same export, e.g. two instances sharing a LocationPictureGUID, which
                // is then compressed once.
                if (!_fileSystem.FileExists(instancePathCopy))
                {
                    CompressImage(instancePath, instancePathCopy, imageScale);
                }
            }
        }

        protected virtual void ExportAdditionalImages(Project project, Position position, Instance instance)
        {
            // Each comment goes into <upload>/<project>/<position>/<instance>/AdditionalPictures;
            // the folder is created inside the loop, so an instance without comments gets none.
            foreach (Comment comment in instance.Comments)
            {

                var additionalPicturesFolder = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder(), project.GUID, position.GUID, instance.GUID, "AdditionalPictures");
                if (!_fileSystem.DirectoryExists(additionalPicturesFolder))
                {
                    _fileSystem.CreateDirectory(additionalPicturesFolder);
                }

                string path = Path.Combine(comment.Folder, comment.FileName);
                // Comment types other than Picture and Text fall through the switch and are not
                // exported.
                switch (comment.CommentType)
                {
                    case CommentType.Picture:
                        // An unedited picture comment is skipped when its sketch XML names this
                        // instance's GUID as its image; a missing or unreadable sketch loads as
                        // null, and the picture is exported.
                        if (!comment.Edited)
                        {
                                string sketchpath= Path.Combine(comment.Folder, comment.XmlFileName);
                                using(SketchXML sketch = SketchXML.LoadFromXML(sketchpath))
                                {
                                    if(sketch != null && sketch.ImageGUID == instance.GUID)
                                    {
                                        continue;
                                    }
                                }
                        }
                        // Picture comments are compressed at full scale 1 and named by the comment
                        // GUID rather than by FileName.
                        this.CompressImage(path, Path.Combine(additionalPicturesFolder, Path.GetFileName(comment.GUID) + ".jpg"), 1);
                       
                        break;
                    case CommentType.Text:
                        if (!string.IsNullOrEmpty(path) && _fileSystem.FileExists(path))
                        {//only named and existing pictures are to be exported
                            // Text comments are copied unchanged under their own FileName,
                            // overwriting an earlier copy.
                            _fileSystem.CopyFile(path, Path.Combine(additionalPicturesFolder, comment.FileName), true);
                        }
                        break;
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion

        private void ExportImages(Project project)
        {
            foreach (Position position in project.Positions)
            {
                foreach (Instance instance in position.Instances)
                {
                    // Deleted instances export no pictures and are not recorded, though
                    // ScaleImageDataForExport still scales their geometry.
                    if (instance.InstanceState != Instance.State.Deleted)
                    {
                        ExportImage(project, position, instance);
                        ExportAdditionalImages(project, position, instance);
                        // Only instances with both a picture file name and a LocationPictureGUID
                        // are recorded.
                        if (Path.GetFileNameWithoutExtension(instance.Picture) != string.Empty && instance.LocationPictureGUID != string.Empty)
                        {
                            instanceNameList.Add(instance.LocationPictureGUID);
                        }
                    }
                }
            }
        }


        private void ScaleImageDataForExport(Project project)
        {
            foreach (Position position in project.Positions)
            {
                foreach (Instance instance in position.Instances)
                {      if(instance.Left == 0)
                       {
                           // A zero Left or Top becomes 0.1 before scaling, so it does not
                           // round-trip: with imageScale 0.5, Left 0 becomes 0.1 and then 0.05,
                           // and RescaleImageDataBackAfterExport returns 0.1.
                           instance.Left = 0.1f;
                       }
                        if(instance.Top ==0)
                       {
                           instance.Top = 0.1f;
                       }                
                    // Every instance is multiplied; e.g. imageScale 0.5 turns a PictureWidth of
                    // 2000 into 1000.
                    instance.Left *= imageScale;
                    instance.Top *= imageScale;
                    instance.WidthInPicture *= imageScale;
                    instance.HeightInPicture *= imageScale;
                    instance.PictureWidth *= imageScale;
                    instance.PictureHeight *= imageScale;
                }
            }
        }

        private void RescaleImageDataBackAfterExport(Project project)
        {
            foreach (Position position in project.Positions)
            {
                foreach (Instance instance in position.Instances)
                {

                    // Divides by the same imageScale to undo the multiplication, so imageScale
                    // must not change between the two passes.
                    instance.Left /= imageScale;
                    instance.Top /= imageScale;
                    instance.WidthInPicture /= imageScale;
                    instance.HeightInPicture /= imageScale;
                    instance.PictureWidth /= imageScale;
                    instance.PictureHeight /= imageScale;
                }
            }
        }

        public virtual void ExportData(Project project)
        {
            // Geometry is scaled first so the XML written by ExportXml holds values matching the
            // compressed pictures; the in-memory project is restored after the XML is saved.
            ScaleImageDataForExport(project);
            string uploadFolder = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder(), project.GUID);
            
            // Removing the previous export matters because ExportImage skips pictures whose copy
            // already exists, so stale copies would otherwise be kept.
            if (_fileSystem.DirectoryExists(uploadFolder))
            {
                _fileSystem.DeleteDirectory(uploadFolder, true);
            }
            _fileSystem.CreateDirectory(uploadFolder);
            if (this.exportWithImages)
            {
                ExportImages(project);
            }
            ExportXml(project);
            
            RescaleImageDataBackAfterExport(project);

            // Only projects with Version below 10 are zipped; for others the folder is left as
            // written.
            if (project.Version < 10)
            {
                string ZipTo = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder());
                // The zip source is this project's subfolder; the archive lies beside it.
                string ZipFrom = Path.Combine(_fileSystem.Pathes.InstallationPath, PathProvider.GetUploadFolder(), project.GUID);
                ZipToFile(ZipTo, ZipFrom, project.GUID);
            }
                    
            // Raised after the export whether or not a zip was made.
            if (ProjectZipped != null)
            {
                ProjectZipped(project);
            }
            
            
        }


       }

 
 }
