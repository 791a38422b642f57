using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring custom HTTP headers with environment variable support.
/// </summary>
internal interface ISupportsCustomHeaders<TBuilder>
    where TBuilder : ISupportsCustomHeaders<TBuilder>
{
    /// <summary>
    /// Add a custom HTTP header with environment variable support.
    ///
    /// Example:
    /// WithCustomHeader("X-API-Key", "MY_API_KEY")
    /// </summary>
    TBuilder WithCustomHeader(string headerName, string envVarName);
}
