/*
 * Registers the TypeScript emit-options provider and type mapper with the service provider, each
 * interface bound to its OpenApiReact implementation.
 */
using Abstractions;
using OpenApiReact;
using SimpleServiceProvider;

namespace App.Files;

internal static class ServiceRegistration
{
    public static void RegisterTypeScriptServices(ServiceProvider serviceProvider)
    {
        serviceProvider.Add<IEmitOptionsProvider, TypeScriptDeclarationWriter>();
        serviceProvider.Add<ITypeScriptTypeMapper, TypeScriptTypeMapper>();
    }
}
