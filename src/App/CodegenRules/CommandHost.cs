/*
 * Attaches the caller's result callback to the host context, then resolves a DelayedHandler from a
 * service container and runs it with the given timeout in milliseconds.
 */
using System;
using Annotations;
using App.Extensions;
using App.Files;
using App.PropertyTracking;
using SimpleServiceProvider;

namespace App.CodegenRules {
    class CommandHost : ResultJob, ICommandRunner, BuildSession {
        public CommandHost(HostContext context, ServiceProvider? serviceProvider = null)
            : base(context, serviceProvider) {
        }

        public void RunWithTimeout(Action<CompletionArgs> onResult, int eventTimeoutMs = 1000) {
            ServiceProvider? serviceProvider = Services();
            var eventHandler = Context()!;
            eventHandler.ProgressHandler = onResult;
            // Without inherited services, a new container is built and seeded with the context
            // before the bootstrapper registers the rest.
            if (Services() == null) {
                serviceProvider = new ServiceProvider();
                serviceProvider.Add<ContextRegistration>(eventHandler);
                ServiceBootstrapper.RegisterServices(serviceProvider);
            }
            serviceProvider!.Add<ICommandHandler, CommandHandler>();
            serviceProvider.Get<DelayedHandler>().Execute(eventTimeoutMs);
        }
    }
}
