/*
 * Decides whether generated content is written to a path, and reports whether the file already
 * exists. Content is written when the mode is Always, when the file is missing, or, under
 * WhenChanged, when the normalized content differs from the file on disk.
 */
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

class CodeComparer : IOutputResolver
{
    private readonly IFileSystem _fileSystem;

    public CodeComparer(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public OutputPath Resolve(DefaultValue mode, string path, string content)
    {
        var exists = _fileSystem.FileExists(path);
        var alwaysWrite = mode == DefaultValue.Always;
        var writeWhenChanged = mode == DefaultValue.WhenChanged;
        // Under any mode other than Always or WhenChanged, content is written only when the file
        // does not yet exist. The existing file is read only in the WhenChanged case.
        var shouldWrite = alwaysWrite || !exists || (writeWhenChanged && this.IsCodeChanged(path, content));
        return new OutputPath(exists, shouldWrite);
    }

    private bool IsCodeChanged(string path, string content)
    {
        var existing = _fileSystem.ReadFile(path);
        return Troncate(content) != Troncate(existing);
    }

    /// <summary>
    /// Converts CRLF to LF and trims trailing whitespace, so "a\r\n" and "a" compare as equal.
    /// </summary>
    private static string Troncate(string source) => source.Replace("\r\n", "\n").TrimEnd();
}
