using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring Bearer Token authentication.
/// </summary>
internal interface ISupportsBearerAuth<TBuilder>
    where TBuilder : ISupportsBearerAuth<TBuilder>
{
    /// <summary>
    /// Configure Bearer Token authentication with the standard "Authorization: Bearer {token}" header.
    /// Uses the canonical RFC 6750 Bearer authentication format.
    /// </summary>
    /// <param name="envVarName">Environment variable name for the Bearer token (default: API_TOKEN)</param>
    TBuilder WithBearerAuth(string envVarName = "API_TOKEN");

    /// <summary>
    /// Configure Bearer Token authentication with a custom header (e.g., X-API-KEY).
    /// Sets the token in the specified header name instead of the standard Authorization header.
    /// </summary>
    /// <param name="envVarName">Environment variable name for the Bearer token</param>
    /// <param name="headerName">Custom header name to use instead of "Authorization" (e.g., "X-API-KEY")</param>
    TBuilder WithBearerAuth(string envVarName, string headerName);
}
