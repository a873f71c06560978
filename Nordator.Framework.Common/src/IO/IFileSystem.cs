/*
 * Declares the directory, file, byte and stream operations that shared code calls, with
 * LocalFileSystem as the on-disk implementation. Streams opened through CreateFileStream or
 * GetFileStream are released through CloseFileStream, which LocalFileSystem implements by
 * disposing the stream.
 */
using System.IO;

namespace Nordator.Framework.Common.IO
{
    /// <summary>
    /// The folders the file system works in; relative paths resolve against InstallationPath.
    /// </summary>
    public class Pathes
    {
        public string InstallationPath { get; set; }
    }

    public interface IFileSystem
    {
        Pathes Pathes { get; }

        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void ForceDirectories(string path);
        void DeleteDirectory(string path, bool recursive = true);

        bool FileExists(string path);
        void CopyFile(string source, string destination, bool overwrite = true);
        void MoveFile(string source, string destination, bool overwrite);
        void DeleteFile(string path);
        byte[] ReadAllBytes(string path);
        void WriteAllBytes(string path, byte[] bytes);

        Stream CreateFileStream(string path, bool overwrite);
        Stream GetFileStream(string path);
        void CloseFileStream(Stream stream);
    }
}
