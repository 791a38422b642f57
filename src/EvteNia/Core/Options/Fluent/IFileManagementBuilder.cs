using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring file management/writing behavior and rules.
/// Controls how generated files are written - cleanup, overwrite, selective generation.
/// </summary>
public interface IFileManagementBuilder
{
    /// <summary>
    /// Cleans up the entire destination directory before generating new files.
    /// Removes all existing files in the output directory (recursively).
    /// Use with caution - this is destructive!
    /// </summary>
    /// <returns>Same builder for identical method chaining.</returns>
    IFileManagementBuilder CleanDestination();

    /// <summary>
    /// Cleans up specific directories before generating new files.
    /// Removes existing files in the specified directories only.
    /// More controlled than CleanDestination().
    /// </summary>
    /// <param name="directories">Array of directory paths to clean (relative to output dir).</param>
    /// <returns>Same builder for identical method chaining.</returns>
    IFileManagementBuilder CleanDirectories(params string[] directories);

    /// <summary>
    /// Always overwrites existing files, regardless of timestamps.
    /// Generates fresh files every time the build runs.
    /// </summary>
    /// <returns>Same builder for identical method chaining.</returns>
    IFileManagementBuilder AlwaysOverwrite();

    /// <summary>
    /// Only overwrites files when the model/schema has actually changed.
    /// Compares timestamps or content hashes to determine if regeneration is needed.
    /// Improves build performance by skipping unchanged files.
    /// </summary>
    /// <returns>Same builder for identical method chaining.</returns>
    IFileManagementBuilder OnlyWhenModelChanged();

    /// <summary>
    /// Only generates files that don't already exist.
    /// Preserves existing files and only creates new ones.
    /// Useful for incremental generation scenarios.
    /// </summary>
    /// <returns>Same builder for identical method chaining.</returns>
    IFileManagementBuilder OnlyWhenNew();
}
