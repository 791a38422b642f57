using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring the environment variable used for API base URL.
/// </summary>
public interface ISupportsBaseUrlEnvVar<TBuilder>
    where TBuilder : ISupportsBaseUrlEnvVar<TBuilder>
{
    /// <summary>
    /// Configure the environment variable name for the API base URL.
    /// Default is "API_BASE_URL".
    /// </summary>
    /// <param name="envVarName">Environment variable name (e.g., "API_URL", "MY_API_BASE_URL")</param>
    TBuilder WithBaseUrlEnvVar(string envVarName = "API_BASE_URL");
}
