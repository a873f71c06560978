/*
 * Android side of the base export: it compresses images through ImageTool, copies each instance's
 * comment files into an upload folder, sets the inherited imageScale from the size setting and
 * runs the base export on its own thread. Comment files go to InstallationPath/upload
 * folder/project GUID/position GUID/instance GUID/AdditionalPictures. ExportData returns at once;
 * SetImageScale runs on the thread just before base.ExportData, so the base export sees the
 * configured scale. Any exception from either step is handed to ExportFailed.
 */
using System;
using System.Linq;
using System.IO;
using Path = System.IO.Path;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Nordator.Framework.Common.IO;
using Nordator.Framework.Common;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Mobile.Components.Droid;
using Java.Util;

namespace Nordator.Mobile.SmartMeasure.Droid
{
    public class Exporter : API.BaseExporter, IDisposable
    {
        /// <summary>
        /// Resolved once, when the class is first used, and shared by every Exporter.
        /// </summary>
        private static IFileSystem _fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();

        public override void CompressImage(string inputFile, string outputFile, float imageScale)
        {
            ImageTool.ResizeImageFile(inputFile, outputFile, imageScale, 90);
        }

        protected override void ExportAdditionalImages(Project project, Position position, Instance instance)
        {
            // The target folder is rebuilt, and created if missing, for each comment of the
            // instance.
            foreach (Comment comment in instance.Comments)
            {
                string imagePath = Path.Combine(
                    _fileSystem.Pathes.InstallationPath,
                    PathProvider.GetUploadFolder(),
                    project.GUID,
                    position.GUID,
                    instance.GUID,
                    "AdditionalPictures");

                if (!_fileSystem.DirectoryExists(imagePath))
                {
                    _fileSystem.CreateDirectory(imagePath);
                }

                // Text files keep their FileName here; pictures replace this target below.
                string filePath = Path.Combine(imagePath, comment.FileName);
                string fromPath = comment.FilePath;

                // For FilePath d/a.png the sketch candidate is d/sketch_a.jpg; when it exists it
                // is sent at scale 1.0, otherwise d/a.jpg is sent with the configured scale.
                string editedFileName = Path.Combine(Path.GetDirectoryName(fromPath), "sketch_" + Path.GetFileNameWithoutExtension(fromPath) + ".jpg");

                bool skipResize = true;
                if (!System.IO.File.Exists(editedFileName))
                {
                    skipResize = false;
                    editedFileName = Path.Combine(Path.GetDirectoryName(fromPath), Path.GetFileNameWithoutExtension(fromPath) + ".jpg");
                }

                // Comment types other than Picture and Text are passed over.
                switch (comment.CommentType)
                {
                    case Comments.CommentType.Picture:
                        if (System.IO.File.Exists(editedFileName))
                        {
                            // Pictures are named by comment GUID, as the upload reads them; if the
                            // sketch XML of one not marked Edited points at this instance, the
                            // picture is skipped, because break leaves the switch.
                            filePath = Path.Combine(imagePath, comment.GUID + ".jpg");
                            if (!comment.Edited)
                            {
                                // The sketch XML lies in the current project's folder under the
                                // picture's base name, so a.png pairs with a.xml.
                                string xmlFileName = Path.Combine(
                                    _fileSystem.Pathes.InstallationPath,
                                    PathProvider.GetProjectFolder(API.ProjectsProvider.Instance.projects.Where(x => x.ID == API.ProjectsProvider.Instance.ProjID).ToList()[0]),
                                    Path.GetFileNameWithoutExtension(fromPath) + ".xml"
                                    );

                                // The using block disposes the loaded sketch before the break
                                // leaves the switch.
                                using (API.SketchXML sketch = API.SketchXML.LoadFromXML(xmlFileName))
                                {
                                    if (sketch != null && sketch.ImageGUID == instance.GUID)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Only this picture is exported at full scale; the shared imageScale
                            // stays for later pictures and for scaling the project back.
                            CompressImage(editedFileName, filePath, skipResize ? 1.0f : imageScale);
                        }
                        break;
                    case Comments.CommentType.Text:
                        // Text files are copied under their FileName, overwriting an earlier
                        // export; an empty or missing source is skipped.
                        if (!string.IsNullOrEmpty(fromPath) && _fileSystem.FileExists(fromPath))
                        {
                            _fileSystem.CopyFile(fromPath, filePath, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the size setting to a scale: Original 1.0, Medium 0.75, Small 0.5, anything else
        /// 0.25.
        /// </summary>
        private void SetImageScale()
        {
            switch (API.SettingsProvider.Instance.ImageSize)
            {
                case API.ImageSizes.Original:
                    imageScale = 1.0f;
                    break;
                case API.ImageSizes.Medium:
                    imageScale = 0.75f;
                    break;
                case API.ImageSizes.Small:
                    imageScale = 0.50f;
                    break;
                default:
                    imageScale = 0.25f;
                    break;
            }
        }

        /// <summary>
        /// Raised on the export's thread when the export fails.
        /// </summary>
        public event Action<Project, Exception> ExportFailed;

        /// <summary>
        /// Returns as soon as the thread starts; ProjectZipped tells the caller that the export
        /// finished, ExportFailed that it failed.
        /// </summary>
        public override void ExportData(Project project)
        {                
            // execute routine in separate thread to avoid blocking issue
            Thread exportThread = new Thread(() =>
                {
                    try
                    {
                        // Placed inside the try, so a failure while reading settings is also
                        // reported through ExportFailed.
                        SetImageScale();
                        base.ExportData(project);
                    }
                    catch (Exception e)
                    {
                        // With no subscriber the exception is dropped and the thread simply ends.
                        if (ExportFailed != null)
                            ExportFailed(project, e);
                    }
                });
            // The thread is started and not kept; it is a foreground thread by default, and
            // nothing here waits on it.
            exportThread.Start();
        }
    }
}
