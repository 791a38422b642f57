using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.TypeScript.React.Shared.Options.Fluent;

/// <summary>
/// Fluent builder for configuring React client generation options.
/// Extends the HTTP options with TanStack Query hooks, response date transformation and the base
/// URL environment variable.
/// </summary>
public interface IReactOptionsBuilder : IHttpOptionsBuilder<IReactOptionsBuilder>
{
    /// <summary>
    /// Enables TanStack Query hooks generation for React applications.
    /// </summary>
    /// <returns>The builder instance for chaining.</returns>
    IReactOptionsBuilder WithTanStackQuery();

    /// <summary>
    /// Converts the date fields of responses into Date objects.
    /// </summary>
    /// <returns>The builder instance for chaining.</returns>
    IReactOptionsBuilder WithResponseDateTransformation();

    /// <summary>
    /// Configures the environment variable the generated api-config reads the base URL from.
    /// </summary>
    /// <param name="envVarName">Environment variable name. Defaults to "REACT_APP_API_BASE_URL".</param>
    /// <returns>The builder instance for chaining.</returns>
    IReactOptionsBuilder WithBaseUrlEnvVar(string envVarName = "REACT_APP_API_BASE_URL");
}
