/*
 * Wraps System.IO file and directory calls behind IFileSystem, mostly passing paths straight
 * through. The two creating methods turn backslashes into forward slashes whenever a path already
 * holds a forward slash. WriteFile also creates a missing parent directory before writing.
 */
using App.Extensions;
using System.IO;
using System.Linq;

namespace App.Files
{
    internal class FileSystem : IFileSystem
    {
        public void DeleteFile(string fileName)
        {
            File.Delete(fileName);
        }

        public void WriteFile(string fullFileName, string content)
        {
            // Only paths that already hold a forward slash are rewritten, so a pure backslash path
            // is kept as given.
            if (fullFileName.Contains("/"))
                fullFileName = fullFileName.Replace("\\", "/");

            var fi = new FileInfo(fullFileName);
            // The parent is created first because File.WriteAllText fails when the directory is
            // missing; an existing file is overwritten.
            if (fi.Directory != null && !fi.Directory.Exists)
                fi.Directory.Create();
            File.WriteAllText(fullFileName, content);
        }


        public void CreateDirectory(string path)
        {
            if (path.Contains("/"))
                path = path.Replace("\\", "/");
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
                directory.Create();
        }

        public bool FileExists(string fullFileName)
        {
            return File.Exists(fullFileName);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public byte[] ReadFileBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public string[] GetFilePaths(string path)
        {
            // Only files directly in the directory are listed, each as a full path.
            return new DirectoryInfo(path).GetFiles().Select(file => file.FullName).ToArray();
        }
        public string[] GetDirectoryPaths(string path)
        {
            return new DirectoryInfo(path).GetDirectories().Select(directory => directory.FullName).ToArray();
        }

        public void DeleteDirectory(string path)
        {
            // Without the recursive flag this throws if the directory is not empty.
            Directory.Delete(path);
        }
    }
}
