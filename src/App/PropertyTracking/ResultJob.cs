/*
 * Runs ExecuteHandler the way ExecuteJob does, then reads ResultHandler's Entries and Ticks into a
 * CompletionArgs returned through the out parameter.
 */
using SimpleServiceProvider;
using App.Extensions;
using App.Files;
using Annotations;

namespace App.PropertyTracking
{
    internal class ResultJob : HandlerBase, BuildSession
    {
        internal ResultJob(HostContext context, ServiceProvider serviceProvider = null) : base(context, serviceProvider)
        {

        }
        public void ExecuteWithResult(out CompletionArgs args)
        {
            ServiceProvider services = Services() ?? new ServiceProvider();

            if (Services() == null)
            {
                services.Add<ContextRegistration>(Context());
                ServiceBootstrapper.RegisterServices(services);
            }

            // Added on every call, even to a supplied provider, and before ExecuteHandler is
            // resolved, so the CommandHandler mapping is registered when execution starts.
            services.Add<ICommandHandler, CommandHandler>();
            services.Get<ExecuteHandler>().Execute();

            // Resolved only after Execute returns, so the Entries and Ticks given to
            // CompletionArgs are read once that run has finished.
            ResultHandler resultHandler = services.Get<ResultHandler>();

            args = new CompletionArgs(resultHandler.Entries, resultHandler.Ticks);
        }
    }
}
