using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring diagnostic and logging options during code generation.
/// Controls verbosity level and custom logger integration.
/// </summary>
public interface IDiagnosticsBuilder
{
    /// <summary>
    /// Enables verbose logging for detailed debugging information.
    /// Provides comprehensive logs about type resolution, filtering decisions, and generation steps.
    /// Useful for troubleshooting build-time issues with OpenAPI filters or template processing.
    /// </summary>
    /// <returns>Same builder for method chaining.</returns>
    IDiagnosticsBuilder Verbose();

    /// <summary>
    /// Configures a custom logger function to receive diagnostic messages.
    /// Allows integration with existing logging infrastructure or console output.
    /// </summary>
    /// <param name="logger">Function to handle log messages (e.g., Console.WriteLine, ILogger.LogInformation).</param>
    /// <returns>Same builder for method chaining.</returns>
    IDiagnosticsBuilder WithLogger(Action<string> logger);
}
