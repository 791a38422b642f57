using SimpleServiceProvider;
using App.Codegen;

namespace App.Bootstrap;

/// <summary>
/// Registers the schema code generation services.
/// </summary>
internal static class SchemaServicesRegistration
{
    /// <summary>
    /// Registers the operation services and the return type resolver.
    /// </summary>
    /// <param name="services">The service provider to configure</param>
    public static void RegisterSchemaServices(ServiceProvider services)
    {
        // Operation services are registered first, then the return type resolver is added
        // alongside them.
        OperationServicesRegistration.RegisterOperationServices(services);

        services.Add<IReturnTypeResolver, ReturnTypeNameProvider>();
    }
}
