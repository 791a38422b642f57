using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent.Contexts;

/// <summary>
/// Provides access to diagnostics configuration in fluent options.
/// </summary>
/// <typeparam name="TOptions">The options type for method chaining.</typeparam>
public interface IDiagnosticsContext<out TOptions>
{
    /// <summary>
    /// Configures diagnostic logging behavior using fluent API.
    /// </summary>
    /// <param name="configure">Action to configure diagnostics.</param>
    /// <returns>The options instance for chaining.</returns>
    TOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure);
}
