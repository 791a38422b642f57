/*
 * Builds a TypeDefinition document, converts the operations extracted from an API specification
 * into OperationModel items, and hands them, grouped by service name, to a client generator.
 * CreateContext stores the document that OnLoaded later fills. OnExtracted resolves the template
 * service, wraps it in an adapter, registers that adapter and converts the links. OnLoaded then
 * reads the items and adapter set there.
 */
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Bootstrap;
using App.Codegen;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Schema.Fluent;
using SimpleServiceProvider;

namespace Annotations
{
    internal class ItemGroupingModule : OpenApiLoaderBase<ApiSettings>
    {
        private ITemplateReferenceService source;
        private TemplateReferenceAdapter result;
        private List<OperationModel> items;
        private TypeDefinition store;

        public ItemGroupingModule()
        {
            // Starting with an empty list lets OnLoaded return early, rather than fail, when no
            // operations were converted.
            items = new List<OperationModel>();
        }

        public TypeDefinition GetStore()
        {
            return store;
        }

        protected override ApiSettings CreateOptions()
        {
            return new ApiSettings();
        }

        protected override Definition CreateContext()
        {
            // The document is kept in a field so GetStore and the later Generate call use the same
            // instance the wrapper holds.
            store = DocumentFactory.CreateDocument();
            return new DefinitionWrapper<TypeDefinition>(store);
        }

        protected override void ConfigureServices(ServiceProvider AppStartup, ApiSettings @params)
        {
            ServiceCollectionExtensions.RegisterDefaultServices(AppStartup);
            App.Files.ServiceRegistration.RegisterTypeScriptServices(AppStartup);
            App.Bootstrap.ServiceRegistration.RegisterServices(AppStartup);
            AppStartup.Add<BuilderBase, DefinitionExtensions>();
            // The same settings object is registered under both ApiSettings and AngularOptions.
            AppStartup.Add<ApiSettings>(@params);
            AppStartup.Add<AngularOptions>(@params);
            AppStartup.Add<IFileGenerator, SchemaTypeRegistrar>();
        }

        protected override void OnExtracted(ApiSpecification ctx)
        {
            source = Services.Get<ITemplateReferenceService>();
            Services.Get<App.Files.IOperationRegistry>();
            result = new TemplateReferenceAdapter(source);
            // The adapter is added to the container after the initial registration, so only
            // services resolved from here on can receive it as ITemplateAware.
            Services.Add<ITemplateAware>(result);
            LoadOperations(ctx.GetLinks());
        }

        void LoadOperations(List<OperationItem> collection)
        {
            OperationConverter manager = Services.Get<OperationConverter>();
            // This replaces the list rather than appending, so each extraction holds only the
            // latest conversion.
            items = manager.ConvertOperations(collection).ToList();
        }

        protected override void OnLoaded(ApiSpecification ctx)
        {
            if (items == null || items.Any() == false)
                return;

            ClientGeneratorBase fragmentBuilder = Services.Get<ClientGeneratorBase>();
            // Operations whose GetServiceName returns null share the "Default" group, so each
            // dictionary key below is unique and maps to one client.
            var reactGroups = items.GroupBy(x => x.GetServiceName() ?? "Default");

            // result is only set in OnExtracted, so generation is skipped if that step has
            // not run.
            if (result != null)
            {
                fragmentBuilder.Generate(
                    store,
                    reactGroups.ToDictionary(x => x.Key, x => x.ToList()),
                    Options,
                    result
                );
            }
        }

        /// <summary>
        /// Returns the live list, so callers see and can change the same items that OnLoaded
        /// groups.
        /// </summary>
        public List<OperationModel> GetItems()
        {
            return items;
        }

        public ITemplateAware GetResult()
        {
            return result;
        }
    }
}
