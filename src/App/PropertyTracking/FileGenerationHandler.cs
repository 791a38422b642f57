/*
 * Writes generated entities to disk and logs a summary. It creates the output directory, then
 * writes or skips each item according to its Kind flags. It can then clean configured directories,
 * giving the cleaner the generated file names. Finally it logs totals and stops the timer. The
 * entity sequence is materialized once, so writing, cleaning and counting all see the same items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    /// <summary>
    /// Writes generated files to disk and reports the results.
    /// </summary>
    internal class FileGenerationHandler : ICommandHandler
    {
        private readonly IExecutionTimer _timer;
        private readonly IFileCleaner _fileCleaner;
        private readonly IFileSystem _fileSystem;
        private readonly App.Extensions.ILogger _logger;
        private readonly ContextRegistration _configuration;

        public FileGenerationHandler(IExecutionTimer timer, IFileCleaner fileCleaner, IFileSystem fileSystem, App.Extensions.ILogger logger, ContextRegistration configuration)
        {
            _timer = timer;
            _fileCleaner = fileCleaner;
            _fileSystem = fileSystem;
            _logger = logger;
            _configuration = configuration;
        }

        public void WriteEntities(IEnumerable<ArtifactItem> entities)
        {
            _fileSystem.CreateDirectory(_configuration.OutputDirectory.FullName);
            // The items are enumerated several times below. Without ToList, a lazy sequence would
            // be re-run on each pass.
            var items = entities.ToList();

            foreach (var item in items)
            {
                var kind = item.Kind;
                var fileName = item.Label;

                if (kind.WriteFile)
                {
                    _fileSystem.WriteFile(fileName, item.Namespace);

                    if (kind.FileExists)
                        _logger.LogInfo("Updated " + fileName, true);
                    else
                        _logger.LogInfo("Created " + fileName, true);
                }
                else
                {
                    _logger.LogInfo("Skipped " + fileName, true);
                }
            }

            var deletedCount = 0;
            // Cleaning runs if CleanDestination is set or at least one clean directory is listed.
            var cleaning = _configuration.CleanDestination || _configuration.CleanDirectories.Any();

            if (cleaning)
            {
                List<string> directories;
                // With no listed directories, only the output directory is cleaned. Listed entries
                // are combined with the output directory, so "Models" becomes
                // OutputDirectory/Models, while a rooted path stays as given.
                if (!_configuration.CleanDirectories.Any())
                    directories = new List<string> { _configuration.OutputDirectory.FullName };
                else
                    directories = _configuration.CleanDirectories.Select(CombineWithOutputDirectory).ToList();

                // Labels of every item are passed, including skipped ones, not just the files
                // written in this run.
                var fileNames = items.Select(x => x.Label).ToList();

                foreach (var directory in directories)
                    deletedCount += _fileCleaner.CleanFolder(directory, fileNames).Count();
            }

            // Created counts every item whose file did not exist, even when WriteFile was false.
            // Updated requires both flags to be true.
            var createdCount = items.Count(x => !x.Kind.FileExists);
            var updatedCount = items.Count(x => x.Kind.WriteFile && x.Kind.FileExists);

            _logger.LogInfo($"Files are updated - {DateTime.Now:HH:mm:ss}", false);
            _logger.LogInfo($"Total files: {items.Count}", false);
            _logger.LogInfo($"Created files: {createdCount}", false);

            // Under OnlyWhenNew, the updated-files line is left out of the summary.
            if (_configuration.GenerationDefault != DefaultValue.OnlyWhenNew)
                _logger.LogInfo($"Updated files: {updatedCount}", false);

            if (cleaning)
                _logger.LogInfo($"Deleted files: {deletedCount}", false);

            // The timer is stopped last, so the elapsed time covers writing, cleaning and logging.
            _timer.Stop();
        }

        private string CombineWithOutputDirectory(string directory)
        {
            return Path.Combine(_configuration.OutputDirectory.FullName, directory);
        }
    }
}
