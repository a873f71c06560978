/*
 * Supplies fixed relative names for the download, upload, backup, picture and wall section data
 * folders, the SQLite database file, and per-project folders.
 */
using System.IO;
using System;

namespace Nordator.Mobile.SmartMeasure.Data
{
    public static class PathProvider
    {
        public static String GetDownloadFolder()
        {
            return "Downloads";
        }

        public static String GetDatabaseFileName()
        {
            return "Nordator.sqlite";
        }

        public static String GetProjectFolder(Project project)
        {

            // A null project yields an empty string rather than a path. Otherwise a GUID of abc
            // gives Projects/abc, joined with the platform separator.
            if (project == null)
            {
                return String.Empty;
            }

            return Path.Combine("Projects", project.GUID);
        }

        public static String GetBackupFolder()
        {
            return "Backup";
        }

        public static String GetUploadFolder() 
        {
            return "Uploads";
        }

        public static String GetPicturesFolder()
        {
            return "Pictures";
        }

        public static String GetWallSectionDataFolder()
        {
            return "WallSectionData";
        }

    }
}
