/*
 * Works with files and directories by path: reading text or bytes, writing text, creating,
 * listing, checking existence and deleting.
 */
namespace App.Extensions
{
    internal interface IFileSystem
    {
        void DeleteFile(string fileName);

        void WriteFile(string fullFileName, string content);

        void CreateDirectory(string path);

        bool FileExists(string fullFileName);

        bool DirectoryExists(string path);

        string ReadFile(string path);

        /// <summary>
        /// The byte form of ReadFile, for content read without text decoding.
        /// </summary>
        byte[] ReadFileBytes(string path);

        string[] GetFilePaths(string path);

        string[] GetDirectoryPaths(string path);

        void DeleteDirectory(string path);
    }
}
