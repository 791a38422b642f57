using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring naming convention rules (types/paths/files).
/// Controls how generated code names are transformed during generation.
/// </summary>
public interface INamingBuilder
{
    /// <summary>
    /// Configures type naming transformations (POCO classes, interfaces, enums).
    /// Controls how generated type names are transformed before being written to files.
    /// </summary>
    /// <param name="transformer">Function that transforms type names.</param>
    /// <returns>Same builder for method chaining.</returns>
    INamingBuilder Types(Func<INamingContext, string> transformer);

    /// <summary>
    /// Configures file path/directory naming transformations.
    /// Controls how output file paths and directory names are transformed.
    /// </summary>
    /// <param name="transformer">Function that transforms path/directory names.</param>
    /// <returns>Same builder for method chaining.</returns>
    INamingBuilder Paths(Func<INamingContext, string> transformer);

    /// <summary>
    /// Configures file name naming transformations.
    /// Controls how generated file names are transformed.
    /// </summary>
    /// <param name="transformer">Function that transforms file names.</param>
    /// <returns>Same builder for method chaining.</returns>
    INamingBuilder FileNames(Func<INamingContext, string> transformer);
}

/// <summary>
/// Context for naming transformations, providing access to available name data.
/// </summary>
public interface INamingContext
{
    /// <summary>Gets the type name being transformed (for type naming).</summary>
    string TypeName { get; }

    /// <summary>Gets the file name being transformed (for file naming).</summary>
    string FileName { get; }

    /// <summary>Gets the directory/path being transformed (for path naming).</summary>
    string Path { get; }

}
