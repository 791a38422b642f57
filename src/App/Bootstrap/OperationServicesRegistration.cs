using SimpleServiceProvider;
using App.Codegen;

namespace App.Bootstrap;

/// <summary>
/// Registers the operation code generation services.
/// </summary>
internal static class OperationServicesRegistration
{
    /// <summary>
    /// Registers the mappers, builders and namers used for operations.
    /// </summary>
    /// <param name="services">The service provider to configure</param>
    public static void RegisterOperationServices(ServiceProvider services)
    {
        // Each line binds one interface to its implementation; the pairing follows the class names
        // shown here, not the interface names.
        services.Add<IRequestBodyMapper, ParameterNamer>();
        services.Add<IResponseMapper, ResponseMapper>();
        services.Add<ISchemaNamer, SchemaNamer>();
        services.Add<IOptionsBuilder, OptionsBuilder>();
        services.Add<IPathBuilder, ServiceMethodNamer>();
        services.Add<IServiceNaming, ServiceNameBuilder>();
        services.Add<IHeaderBuilder, HeaderBuilder>();
        services.Add<ITypeNamer, ParameterTypeNamer>();
    }
}
