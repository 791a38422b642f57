/*
 * Serves as the entry point of the fluent configuration. Each method creates a fresh section
 * builder over the shared ContextRegistration, passes it to the caller's callback, and returns
 * itself for chaining. Builders write straight into the registration, so repeating a section adds
 * to or overwrites earlier settings rather than starting that section anew.
 */
using System;
using System.Collections.Generic;
using Annotations;
using App.Extensions;
using EvteNia.Core.Options.Fluent;
using EvteNia.Core.Options.Fluent.Contexts;

namespace App.PropertyTracking
{
    /// <summary>
    /// Main options builder for configuration via fluent API.
    /// </summary>
    internal class FluentOptions : IOptions,
        FilterRulesAdapter<IOptions>,
        INamingContext<IOptions>,
        IFileManagementContext<IOptions>,
        GenerationAdapter<IOptions>,
        IDiagnosticsContext<IOptions>,
        DynamicTemplateAdapter<IOptions>
    {
        private readonly ContextRegistration _configuration;

        internal Dictionary<string, object> SettingValues { get; } = new Dictionary<string, object>();

        public FluentOptions(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// The three AddDynamicTemplates overloads differ only in the callback's builder type. This
        /// one configures filter rules; the others configure generation and dynamic templates. A
        /// lambda whose body fits more than one builder needs an explicitly typed parameter.
        /// </summary>
        public IOptions AddDynamicTemplates(Action<IFilterRulesBuilder> configure)
        {
            var builder = new FilterRulesBuilder(_configuration);
            // A null callback is allowed. The builder is then discarded and the configuration
            // stays unchanged.
            configure?.Invoke(builder);
            return this;
        }

        public IOptions WithNaming(Action<INamingBuilder> configure)
        {
            var builder = new NamingBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        public IOptions WithFileManagement(Action<IFileManagementBuilder> configure)
        {
            var builder = new FileManagementBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        public IOptions AddDynamicTemplates(Action<IGenerationBuilder> configure)
        {
            var builder = new GenerationBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        public IOptions WithDiagnostics(Action<IDiagnosticsBuilder> configure)
        {
            var builder = new DiagnosticsBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }

        public IOptions AddDynamicTemplates(Action<IDynamicTemplateBuilder> configure)
        {
            var builder = new DynamicTemplateBuilder(_configuration);
            configure?.Invoke(builder);
            return this;
        }
    }
}
