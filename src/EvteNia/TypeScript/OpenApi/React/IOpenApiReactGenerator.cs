using EvteNia.TypeScript.OpenApi.React.Options;


namespace EvteNia.TypeScript.OpenApi.React;

/// <summary>
/// Defines the contract for generating TypeScript types from various sources.
/// </summary>
public interface IOpenApiReactGenerator
{
    /// <summary>
    /// Runs one generation pass with the options already configured.
    /// </summary>
    void Execute();
}
