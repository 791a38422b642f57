/*
 * Runs DelayedHandler with a delay value, the same way its ExecuteJob base runs ExecuteHandler. It
 * builds a new service provider around the stored context when none was supplied.
 */
using App.PropertyTracking;
using SimpleServiceProvider;
using App.Extensions;
using App.Files;
using Annotations;

namespace App.CodegenRules
{
    internal class DelayedJob : ExecuteJob, DirectoryHost, BuildResult
    {
        internal DelayedJob(HostContext context, ServiceProvider serviceProvider = null) : base(context, serviceProvider)
        {

        }
        public void ExecuteWithDelay(int delay = 1000)
        {
            ServiceProvider services = Services() ?? new ServiceProvider();

            // The stored provider is tested, not the local, so a supplied provider is used as
            // given: no context is added and no bootstrap registrations are applied.
            if (Services() == null)
            {
                services.Add<ContextRegistration>(Context());
                ServiceBootstrapper.RegisterServices(services);
            }

            services.Get<DelayedHandler>().Execute(delay);
        }
    }
}
