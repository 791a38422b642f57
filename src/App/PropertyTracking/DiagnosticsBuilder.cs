using System;
using Annotations;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Diagnostics builder for configuration via fluent API.
    /// </summary>
    internal class DiagnosticsBuilder : IDiagnosticsBuilder
    {
        /// <summary>
        /// Shared with the other builders. Each call writes straight into this configuration, so a
        /// setting applies as soon as it is called.
        /// </summary>
        private readonly ContextRegistration _configuration;

        public DiagnosticsBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Extended logging.
        /// </summary>
        /// <returns></returns>
        public IDiagnosticsBuilder Verbose()
        {
            _configuration.Verbose = true;
            return this;
        }

        /// <summary>
        /// Define custom logger.
        /// </summary>
        /// <returns></returns>
        public IDiagnosticsBuilder WithLogger(Action<string> logger)
        {
            // Replaces any handler set earlier rather than adding a second one. A null logger is
            // stored as given.
            _configuration.MessageHandler = logger;
            return this;
        }
    }
}
