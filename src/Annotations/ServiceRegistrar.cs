/*
 * Passes a service provider to ServiceRegistration.RegisterServices, which gives the generation
 * builds one registration entry point.
 */
using App.Bootstrap;
using SimpleServiceProvider;

namespace Annotations
{
    internal static class ServiceRegistrar
    {
        public static void Register(ServiceProvider provider)
        {
            ServiceRegistration.RegisterServices(provider);
        }
    }
}
