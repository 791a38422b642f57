using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring HTTP Basic Authentication.
/// </summary>
internal interface ISupportsBasicAuth<TBuilder>
    where TBuilder : ISupportsBasicAuth<TBuilder>
{
    /// <summary>
    /// Configure HTTP Basic Authentication (RFC 7617).
    /// Uses standard "Authorization: Basic {base64(username:password)}" header.
    /// </summary>
    /// <param name="usernameEnvVar">Environment variable for username (default: API_USERNAME)</param>
    /// <param name="passwordEnvVar">Environment variable for password (default: API_PASSWORD)</param>
    TBuilder WithBasicAuth(string usernameEnvVar = "API_USERNAME", string passwordEnvVar = "API_PASSWORD");
}
