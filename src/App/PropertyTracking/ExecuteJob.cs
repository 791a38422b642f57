/*
 * Runs ExecuteHandler through a service provider. It uses the one given at construction, or on
 * each call a new one that gets the context and the bootstrap registrations first.
 */
using SimpleServiceProvider;
using App.Extensions;
using App.Files;
using Annotations;

namespace App.PropertyTracking
{
    internal class ExecuteJob : HandlerBase, BuildResult
    {
        internal ExecuteJob(HostContext context, ServiceProvider serviceProvider = null) : base(context, serviceProvider)
        {

        }
        public void Execute()
        {
            ServiceProvider services = Services() ?? new ServiceProvider();

            if (Services() == null)
            {
                services.Add<ContextRegistration>(Context());
                ServiceBootstrapper.RegisterServices(services);
            }

            // The handler is resolved only after registration, so it comes from the fully set-up
            // provider.
            services.Get<ExecuteHandler>().Execute();
        }
    }
}
