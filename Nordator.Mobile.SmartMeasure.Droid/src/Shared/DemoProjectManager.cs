/*
 * Resets the app's installation folder to a bundled sample. ExtractDemoProject always tidies the
 * pictures folder first. With restore set, it removes any existing Projects folder and SQLite
 * database and then unpacks Sample.zip into the installation path, so the database check only
 * decides whether old data is removed first.
 */
using System.IO;
using Nordator.Framework.Common;
using Nordator.Framework.Common.IO;
using Nordator.Mobile.SmartMeasure.Data;
using Nordator.Framework.Common.IO.Zip;

namespace Nordator.Mobile.SmartMeasure.Shared
{
    public static class DemoProjectManager
    {
        private static IFileSystem fileSystem = DependencyFactory.Instance.GetDependency<IFileSystem>();

        public static void ExtractDemoProject(bool restore)
        {
            CleanUpPicturesFolder();
            // With restore false, only the pictures folder is tidied and nothing is extracted.
            if (restore)
            {
				if (DatabaseExists())
                {
					
                    var ProjectsPath = Path.Combine(fileSystem.Pathes.InstallationPath, "Projects");
                    if (Directory.Exists(ProjectsPath))
                    {
                        Directory.Delete(ProjectsPath, true);
                    }
                    File.Delete(Path.Combine(fileSystem.Pathes.InstallationPath, "Nordator.sqlite"));
					ExtractSample();
                }
                else
                {
                    ExtractSample();
                }
            }
        }
		
		static void CleanUpPicturesFolder()
		{
			string picturesPath = Path.Combine(fileSystem.Pathes.InstallationPath, PathProvider.GetPicturesFolder());
			if (!Directory.Exists(picturesPath))
			{
				Directory.CreateDirectory(picturesPath);
			}
			else{
				// Only files whose name is nothing but an extension are removed: ".png" has an
				// empty name without extension and is deleted, while "a.png" stays.
				string[] installationPlacePics = Directory.GetFiles (picturesPath);
				foreach (string picture in installationPlacePics) {
					if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(picture))){
						File.Delete(picture);
					}
				}
			}
		}

        static void ExtractSample()
        {
            IZipUtils _zip = DependencyFactory.Instance.GetDependency<IZipUtils>();

            // The archive under the relative Data folder is copied in only when no Sample.zip is
            // already in the installation path; it is deleted after unpacking, so the next call
            // copies it again.
            if (!fileSystem.FileExists(Path.Combine(fileSystem.Pathes.InstallationPath, "Sample.zip")))
                File.Copy(Path.Combine("Data", "Sample.zip"), Path.Combine(fileSystem.Pathes.InstallationPath, "Sample.zip"), true);

            _zip.UnZipToDirectory(Path.Combine(fileSystem.Pathes.InstallationPath, "Sample.zip"), fileSystem.Pathes.InstallationPath, "");
            _zip = null;
            File.Delete(Path.Combine(fileSystem.Pathes.InstallationPath, "Sample.zip"));
        }

        public static bool DatabaseExists()
		{
            return File.Exists (Path.Combine (fileSystem.Pathes.InstallationPath, "Nordator.sqlite"));

        }
    }
}
