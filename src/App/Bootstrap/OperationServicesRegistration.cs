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
        services.Add<IParameterNamer, ParameterNamer>();
        services.Add<IDocumentationGenerator, JsDocGenerator>();
        services.Add<IRewriter, TemplateOptionsRewriter>();
        services.Add<ITypeResolver, OperationSignatureBuilder>();
        services.Add<INameGenerator, ServiceMethodNamer>();
        services.Add<IServiceNaming, ServiceNameBuilder>();
        services.Add<ITypeAnalyzer, OperationParameterFilter>();
        services.Add<ITypeNamer, ParameterTypeNamer>();
    }
}
