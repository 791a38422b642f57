using System;
using Annotations;
using App.Extensions;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// File management builder for configuration via fluent API.
    /// </summary>
    internal class FileManagementBuilder : IFileManagementBuilder
    {
        private readonly ContextRegistration _configuration;

        public FileManagementBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Clear files in destination directory before writing generated files.
        /// </summary>
        /// <returns></returns>
        public IFileManagementBuilder CleanDestination()
        {
            // On its own this cleans the output directory. When CleanDirectories has entries,
            // those directories are cleaned instead of the output directory.
            _configuration.CleanDestination = true;
            return this;
        }

        /// <summary>
        /// Clean all files in specified directories before writing generated files.
        /// </summary>
        /// <returns></returns>
        public IFileManagementBuilder CleanDirectories(params string[] directories)
        {
            // Entries add up across calls and duplicates are kept. When cleaning, each entry is
            // combined with the output directory. Calling with no arguments adds nothing.
            foreach (var directory in directories)
                _configuration.CleanDirectories.Add(directory);

            return this;
        }

        /// <summary>
        /// Files will be always overwritten. This logic can be skipped by OnlyWhenModelChanged method or overridden by events. 
        /// </summary>
        /// <returns></returns>
        public IFileManagementBuilder AlwaysOverwrite()
        {
            // These three methods set one shared default, so the last call wins.
            _configuration.GenerationDefault = DefaultValue.Always;
            return this;
        }

        /// <summary>
        /// Files are written only when the model changed.
        /// This logic can be overridden by events.
        /// </summary>
        /// <returns></returns>
        public IFileManagementBuilder OnlyWhenModelChanged()
        {
            _configuration.GenerationDefault = DefaultValue.OnlyWhenModelChanged;
            return this;
        }

        /// <summary>
        /// Only new files will be generated. This logic can be overridden by events.
        /// </summary>
        /// <returns></returns>
        public IFileManagementBuilder OnlyWhenNew()
        {
            // Under OnlyWhenNew the summary leaves out the "Updated files" line.
            _configuration.GenerationDefault = DefaultValue.OnlyWhenNew;
            return this;
        }
    }
}
