using System;
using EvteNia.Core.Options.Fluent;
using EvteNia.OpenApi.Models;


namespace EvteNia.OpenApi.Options.Fluent;

/// <summary>
/// Minimal, cross-cutting OpenAPI configuration.
/// Deprecated document filters moved to <see cref="IFilterRulesBuilder"/>.
/// </summary>
public interface IOpenApiOptionsBuilder
{
    /// <summary>Configures strict OpenAPI validation.</summary>
    IOpenApiOptionsBuilder WithStrictValidation();

    /// <summary>
    /// Configures OpenAPI operation filtering.
    /// </summary>
    /// <param name="filter">Function returning true to include the operation.</param>
    /// <returns>The same builder for identical method chaining.</returns>
    IOpenApiOptionsBuilder WithOperationFilter(Func<IOperationContext, bool> filter);

    /// <summary>
    /// Configures OpenAPI header filtering.
    /// </summary>
    /// <param name="filter">Function returning true to include the header.</param>
    /// <returns>The same builder for identical method chaining.</returns>
    IOpenApiOptionsBuilder WithHeaderFilter(Func<IHeaderFilterContext, bool> filter);
}
