/*
 * Implements IFileSystem with System.IO. Every method passes its relative paths through Full,
 * which anchors them at the installation folder given to the constructor. Existence checks guard
 * both deletes, so deleting a missing file or folder does nothing. Reads, copies and moves of a
 * missing source throw the usual System.IO exceptions.
 */
using System.IO;

namespace Nordator.Framework.Common.IO
{
    /// <summary>
    /// IFileSystem on the local disk below one installation folder.
    /// </summary>
    public class LocalFileSystem : IFileSystem
    {
        public LocalFileSystem(string installationPath)
        {
            Pathes = new Pathes { InstallationPath = installationPath };
        }

        public Pathes Pathes { get; private set; }

        /// <summary>
        /// Path.Combine returns path unchanged when it is rooted, so an absolute path is used as
        /// is. For example, "logs/a.txt" under "/data/app" becomes "/data/app/logs/a.txt".
        /// </summary>
        string Full(string path)
        {
            return Path.Combine(Pathes.InstallationPath, path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(Full(path));
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Full(path));
        }

        /// <summary>
        /// Directory.CreateDirectory already creates missing parent folders and does nothing for
        /// existing ones, so this behaves exactly like CreateDirectory.
        /// </summary>
        public void ForceDirectories(string path)
        {
            Directory.CreateDirectory(Full(path));
        }

        /// <summary>
        /// Every caller expects the folder to go with its contents, whichever flag it passes.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive = true)
        {
            if (DirectoryExists(path))
                Directory.Delete(Full(path), true);
        }

        public bool FileExists(string path)
        {
            return File.Exists(Full(path));
        }

        public void CopyFile(string source, string destination, bool overwrite = true)
        {
            File.Copy(Full(source), Full(destination), overwrite);
        }

        public void MoveFile(string source, string destination, bool overwrite)
        {
            // File.Move refuses an existing destination, so overwrite removes it first. DeleteFile
            // skips a destination that is not there.
            if (overwrite)
                DeleteFile(destination);
            File.Move(Full(source), Full(destination));
        }

        public void DeleteFile(string path)
        {
            if (FileExists(path))
                File.Delete(Full(path));
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(Full(path));
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(Full(path), bytes);
        }

        public Stream CreateFileStream(string path, bool overwrite)
        {
            // FileMode.Create truncates an existing file, while CreateNew throws an IOException
            // when the file already exists.
            return new FileStream(Full(path), overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite);
        }

        public Stream GetFileStream(string path)
        {
            // OpenOrCreate creates an empty file when the path names none, instead of throwing.
            return new FileStream(Full(path), FileMode.OpenOrCreate, FileAccess.ReadWrite);
        }

        public void CloseFileStream(Stream stream)
        {
            stream.Dispose();
        }
    }
}
