using System;

namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Builder for options related to working with the diagnostics of the library.
    /// </summary>
    public interface IDiagnosticsBuilder
    {
        /// <summary>
        /// Enables verbose logging of what the library is doing.
        /// </summary>
        /// <returns>The builder.</returns>
        IDiagnosticsBuilder Verbose();

        /// <summary>
        /// Registers a logger to receive diagnsotics messages, in the case the built-in logger is inadequate.
        /// </summary>
        /// <param name="logger">The logger that accepts diagnostics messages.</param>
        /// <returns>The builder decorated with the new options.</returns>
        IDiagnosticsBuilder WithLogger(Action<string> logger);
    }
}
