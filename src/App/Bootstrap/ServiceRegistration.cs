/*
 * Registers the services the React client generator needs with the given container. The shared
 * schema services are added first. Each generator abstraction is then bound to one concrete class,
 * for example ClientGeneratorBase to ReactClientGenerator and IImportManager to OperationsWriter.
 */
using SimpleServiceProvider;
using App.Codegen;

namespace App.Bootstrap
{
    static class ServiceRegistration
    {
        /// <summary>
        /// Registers the services of the React client generator.
        /// </summary>
        public static void RegisterServices(ServiceProvider services)
        {
            SchemaServicesRegistration.RegisterSchemaServices(
                services);
            services.Add<ClientGeneratorBase, ReactClientGenerator>();
            services.Add<ISignatureGenerator, MethodSignatureWriter>();
            services.Add<IHttpCallGenerator, TypeScriptOperationWriter>();
            services.Add<IImportManager, OperationsWriter>();
            services.Add<IHttpUtilsGenerator, HttpUtilsGenerator>();
            services.Add<IApiConfigGenerator, ApiConfigGenerator>();
            services.Add<ITemplateReferenceService, TypeAnnotator>();
        }
    }
}
