using System;
using EvteNia.OpenApi.Options.Fluent;


namespace EvteNia.OpenApi.Options.Fluent;

/// <summary>
/// Provides access to OpenAPI-specific configuration in fluent options.
/// </summary>
/// <typeparam name="TSelf">The options type for method chaining.</typeparam>
public interface IOpenApiContext<out TSelf>
{
    /// <summary>
    /// Configures OpenAPI-specific settings using fluent API.
    /// </summary>
    /// <param name="configure">Action to configure OpenAPI settings.</param>
    /// <returns>The options instance for chaining.</returns>
    TSelf WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure);
}
