/*
 * Holds the host context and an optional service provider, which the job subclasses read through
 * Context() and Services(); a null provider makes each job build its own.
 */
using System.Runtime.CompilerServices;
using SimpleServiceProvider;
using App.Files;

namespace App.Extensions
{
    internal abstract class HandlerBase
    {
        private readonly HostContext context;
        /// <summary>
        /// Stays null when none is passed in, and the jobs then create a fresh provider on every
        /// call, so no registrations carry over between calls.
        /// </summary>
        private readonly ServiceProvider services;
        [SpecialName]
        internal HostContext Context()
        {
            return context;
        }

        [SpecialName]
        internal ServiceProvider Services()
        {
            return services;
        }
        internal HandlerBase(HostContext context, ServiceProvider serviceProvider = null)
        {
            this.context = context;
            services = serviceProvider;
        }
    }
}
