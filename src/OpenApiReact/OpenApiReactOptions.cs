/*
 * Collects code-generation settings through a chainable fluent interface, so each configuration
 * call returns the same instance. General settings (naming, file management, diagnostics, dynamic
 * templates) are forwarded to the wrapped base options. React settings and operation-filter
 * settings are held here and exposed through the two getters. WithOpenApiOptions edits the filter
 * settings through a temporary ItemBag and then copies the values back.
 */
using System;
using ApiClientGeneration;
using App.Bootstrap;
using App.Codegen;
using App.OpenApi.Filters;
using EvteNia.Core.Options.Fluent;
using EvteNia.OpenApi.Options.Fluent;
using EvteNia.TypeScript.OpenApi.React.Options.Fluent;
using EvteNia.TypeScript.React.Shared.Options.Fluent;
using EvteNia.TypeScript.React.Shared.Options.Fluent.Contexts;

#pragma warning disable 1591

namespace OpenApiReact
{
    internal class OpenApiReactOptions :
        IOpenApiReactFluentOptions
    {
        private readonly IOptions baseOptions;
        private readonly ApiSettings reactOptions;
        private readonly OperationFilterSettings openApiOptions;

        /// <summary>
        /// With no filter settings supplied, a fresh OperationFilterSettings is used, so
        /// GetOpenApiOptions never returns null.
        /// </summary>
        public OpenApiReactOptions(IOptions baseOptions, ApiSettings reactOptions) : this(baseOptions, reactOptions, new OperationFilterSettings())
        {
        }

        public OpenApiReactOptions(IOptions baseOptions, ApiSettings reactOptions, OperationFilterSettings openApiOptions)
        {
            // Each of the three dependencies is required, so every later call can use its field
            // without a null check.
            this.baseOptions = baseOptions ?? throw new ArgumentNullException(nameof(baseOptions));
            this.reactOptions = reactOptions ?? throw new ArgumentNullException(nameof(reactOptions));
            this.openApiOptions = openApiOptions ?? throw new ArgumentNullException(nameof(openApiOptions));
        }

        public ApiSettings GetReactOptions() => reactOptions;

        public OperationFilterSettings GetOpenApiOptions() => openApiOptions;

        public IOpenApiReactFluentOptions WithReactOptions(Action<IReactOptionsBuilder> configure)
        {
            if (configure == null) throw new ArgumentNullException(nameof(configure));
            // The builder receives the held reactOptions instance itself, and no copy-back step
            // follows, so any change it makes shows through that instance.
            var builder = new ReactOptionsBuilder(reactOptions);
            configure.Invoke(builder);
            return this;
        }
        /// <summary>
        /// Calls made through the IReactContext interface reach the same public method, and its
        /// result is returned as IReactFluentOptions.
        /// </summary>
        IReactFluentOptions IReactContext<IReactFluentOptions>.WithReactOptions(Action<IReactOptionsBuilder> action)
        {
            return WithReactOptions(action);
        }

        public IOpenApiReactFluentOptions WithNaming(Action<INamingBuilder> action)
        {
            baseOptions.WithNaming(action);
            return this;
        }

        /// <summary>
        /// The three WithDynamicTemplate overloads differ only in builder type, and each forwards
        /// to the base options' AddDynamicTemplates.
        /// </summary>
        public IOpenApiReactFluentOptions WithDynamicTemplate(Action<IFilterRulesBuilder> action)
        {
            baseOptions.AddDynamicTemplates(action);
            return this;
        }

        public IOpenApiReactFluentOptions WithFileManagement(Action<IFileManagementBuilder> action)
        {
            baseOptions.WithFileManagement(action);
            return this;
        }

        public IOpenApiReactFluentOptions WithDynamicTemplate(Action<IGenerationBuilder> action)
        {
            baseOptions.AddDynamicTemplates(action);
            return this;
        }

        public IOpenApiReactFluentOptions WithDiagnostics(Action<IDiagnosticsBuilder> action)
        {
            baseOptions.WithDiagnostics(action);
            return this;
        }

        public IOpenApiReactFluentOptions WithDynamicTemplate(Action<IDynamicTemplateBuilder> action)
        {
            baseOptions.AddDynamicTemplates(action);
            return this;
        }

        public IOpenApiReactFluentOptions WithOpenApiOptions(Action<IOpenApiOptionsBuilder> configure)
        {
            if (configure == null) throw new ArgumentNullException(nameof(configure));
            // The current IsEnabled, OperationFilter and HeaderFilter values are copied into a bag
            // under the names Naming, FilterRules and GenerationSettings, and the builder works
            // only on that bag.
            var contracts = new ItemBag
            {
                Naming = openApiOptions.IsEnabled,
                FilterRules = openApiOptions.OperationFilter,
                GenerationSettings = openApiOptions.HeaderFilter
            };
            var builder = new OpenApiOptionsBuilder(contracts);
            configure.Invoke(builder);
            // Values are written back only after configure returns, so if it throws,
            // openApiOptions keeps its earlier values.
            openApiOptions.IsEnabled = contracts.Naming;
            openApiOptions.OperationFilter = contracts.FilterRules;
            openApiOptions.HeaderFilter = contracts.GenerationSettings;
            return this;
        }
    }
}
