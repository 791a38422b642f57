using System;

namespace EvteNia.TypeScript.Options.Fluent.Contexts
{
    /// <summary>
    /// Provides a context for working with diagnostics.
    /// </summary>
    public interface IDiagnosticsContext<out TOptions>
    {
        /// <summary>
        /// Provides access to working with output capabilities.
        /// </summary>
        TOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure);
    }
}
