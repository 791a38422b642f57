using System;
using EvteNia.Core.Options.Fluent;
using EvteNia.Core.Options.Fluent.Contexts;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.TypeScript.React.Shared.Options.Fluent;
using EvteNia.TypeScript.React.Shared.Options.Fluent.Contexts;

namespace EvteNia.TypeScript.OpenApi.React.Options.Fluent;

/// <summary>
/// Fluent configuration contract for OpenAPI React generation.
/// Composes existing contexts and adds target-specific builder.
/// </summary>
public interface IOpenApiReactFluentOptions
    : IReactFluentOptions,
      IReactContext<IReactFluentOptions>,
      IDiagnosticsContext<IOpenApiReactFluentOptions>,
      IFileManagementContext<IOpenApiReactFluentOptions>,
      INamingContext<IOpenApiReactFluentOptions>,
      IOpenApiContext<IOpenApiReactFluentOptions>
{
    /// <summary>
    /// Declared here to return the React options type, while IReactContext returns
    /// IReactFluentOptions; callers through this interface keep access to the OpenAPI and
    /// diagnostics contexts.
    /// </summary>
    IOpenApiReactFluentOptions WithReactOptions(Action<IReactOptionsBuilder> configure);
}
