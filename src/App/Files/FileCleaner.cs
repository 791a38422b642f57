/*
 * Deletes every file under a directory tree whose path is not in a given list, comparing both
 * sides lowercased, then removes subdirectories left with no files. The public entry returns an
 * empty list when the directory is missing. Otherwise a private recursive overload handles a
 * folder's files first, then each subdirectory depth-first, and shares one collection that gathers
 * the paths of deleted files. Failed deletions are logged as warnings and skipped, not thrown.
 */
using System;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
	internal class FileCleaner : IFileCleaner
	{
		private readonly IFileSystem _fileSystem;
		private readonly App.Extensions.ILogger _logger;
		public FileCleaner(IFileSystem fileSystem, App.Extensions.ILogger logger)
		{
			_fileSystem = fileSystem;
			_logger = logger;
		}

		public System.Collections.Generic.IEnumerable<string> CleanFolder(string directory, System.Collections.Generic.IEnumerable<string> original)
		{
			if (!_fileSystem.DirectoryExists(directory)) return new System.Collections.Generic.List<string>();
			return CleanFolder(directory, original, new System.Collections.Generic.List<string>());
		}

		private System.Collections.Generic.IEnumerable<string> CleanFolder(string directory, System.Collections.Generic.IEnumerable<string> originals,
			System.Collections.Generic.ICollection<string> deleted)
		{
			// Materialized once so the list is not re-enumerated for each file; this same copy is
			// passed to every recursive call.
			var originates = originals.ToList();
			foreach (var file in _fileSystem.GetFilePaths(directory).ToList())
			{
				if (!originates.Any(_ => string.Equals(_.ToLower(), file.ToLower(), StringComparison.Ordinal)))
				{
					// If this is a file not in the newwly generated list, delete it
					try
					{
						_fileSystem.DeleteFile(file);
						deleted.Add(file);
						_logger.LogInfo("Deleted file " + file, true);
					}
					catch
					{
						_logger.LogWarning("Could not delete file: " + file, true);
					}
				}
			}

			foreach (var subDirectory in _fileSystem.GetDirectoryPaths(directory))
			{
				// Recursing before the emptiness check lets the child's own stray files be deleted
				// first, so the child can then count as empty.
				CleanFolder(subDirectory, originates, deleted);

				try
				{
					// Remove directory based on lack of content
					if (_fileSystem.GetFilePaths(subDirectory).Length == 0)
					{
						_fileSystem.DeleteDirectory(subDirectory);
						_logger.LogInfo("Deleted directory " + subDirectory, true);
					}
				}
				catch
				{
					_logger.LogWarning("Could not delete directory: " + subDirectory, true);
				}
			}

			return deleted;
		}
	}
}
