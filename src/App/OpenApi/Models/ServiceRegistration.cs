using System.Collections.Generic;
using App.Bootstrap;
using App.Codegen;
using App.CodegenRules;
using App.OpenApi.Filters;
using SimpleServiceProvider;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Registers the OpenAPI processing services in a service provider
    /// </summary>
    internal static class ServiceRegistration
    {
        /// <summary>
        /// Adds the OpenAPI processing services to the service provider
        /// </summary>
        /// <param name="serviceProvider">The service provider</param>
        public static void RegisterServices(ServiceProvider serviceProvider)
        {
            RegisterServices(serviceProvider, null);
        }

        /// <summary>
        /// Adds the OpenAPI processing services to the service provider with custom options
        /// </summary>
        /// <param name="serviceProvider">The service provider</param>
        /// <param name="options">Custom options</param>
        public static void RegisterServices(ServiceProvider serviceProvider, ItemBag? options)
        {
            // The factory lambda captures the options passed in. A null value gets a fresh
            // ItemBag, so Get<ItemBag>() always yields an instance that callers can set StrictMode
            // on.
            serviceProvider.Add<ItemBag>(provider => options ?? new ItemBag());
            serviceProvider.Add<IDocumentGeneratorBase, DocumentGenerator>();
            serviceProvider.Add<IDocumentAssembler, DocumentAssembler>();
            serviceProvider.Add<SchemaHelper, DefaultSchemaHelper>();
            serviceProvider.Add<ISchemaRegistry, RuleBasedTypeExtractor>();
            serviceProvider.Add<IInitializationStep, InitializationStep>();
            serviceProvider.Add<IDocumentProcessor, DocumentTransformer>();
            serviceProvider.Add<GenerationOptions, SchemaTypeRegistry>();
            // The classifier receives the rules in this order: reference and the composition rules
            // first, then the array, composite, dictionary and object shapes, and primitive last.
            // Moving a rule changes which one is offered a schema before the others.
            serviceProvider.Add<ISchemaClassifier>(provider => new SchemaClassifier(new List<SchemaRuleBase>
            {
                new ReferenceSchemaRule(),
                new AllOfSchemaRule(),
                new AnyOfSchemaRule(),
                new ArraySchemaRule(),
                new CompositeSchemaRule(),
                new DictionarySchemaRule(),
                new ObjectSchemaRule(),
                new PrimitiveSchemaRule()
            }));
            serviceProvider.Add<IAllOfPropertyMerger, InheritedPropertyMerger>();
            serviceProvider.Add<ITypeCategorizer, TypeCategorizer>();
            serviceProvider.Add<IRootTypeDetector, SchemaCycleMarker>();
            serviceProvider.Add<IExternalReferenceResolver, ExternalReferenceResolver>();
            serviceProvider.Add<ICanonicalPathUpdater, TypeNameResolver>();
            serviceProvider.Add<IDocumentHydrator, SchemaHydrator>();
            // These are built by hand so that each extractor receives exactly the options and
            // collaborators it needs. Every later factory here gets its dependencies from the same
            // provider, so they are all registered in this one provider.
            serviceProvider.Add<ISchemaTypeExtractor>(provider => new SchemaTypeExtractor(provider.Get<GenerationOptions>(), provider.Get<IDocumentHydrator>()));
            serviceProvider.Add<IResponseExtractor>(provider => new OperationResponseExtractor(provider.Get<GenerationOptions>(), provider.Get<ISchemaTypeExtractor>()));
            serviceProvider.Add<IRequestBodyExtractor>(provider => new RequestBodyExtractor(provider.Get<ISchemaTypeExtractor>()));
            serviceProvider.Add<IParameterExtractor, ParameterExtractor>();
            // The operation collector is assembled from the response, request body and parameter
            // extractors registered above. It therefore depends on the schema type extractor and
            // the hydrator through them.
            serviceProvider.Add<IOperationCollector>(provider => new OperationCollector(provider.Get<GenerationOptions>(), provider.Get<IResponseExtractor>(), provider.Get<IRequestBodyExtractor>(), provider.Get<IParameterExtractor>()));
            serviceProvider.Add<IHttpDocumentReader, HttpDocumentReader>();
            serviceProvider.Add<ISchemaRegistrationPolicy, SchemaRegistrationFilter>();
            serviceProvider.Add<ISchemaResolver, SchemaResolver>();
            serviceProvider.Add<IPathNormalizer, PathNormalizer>();
            serviceProvider.Add<IServerFilter, ServerFilter>();
            serviceProvider.Add<IParameterFixer, ParameterFixer>();
            serviceProvider.Add<IResponseCleaner, ResponseCleaner>();
            serviceProvider.Add<ITagSorter, TagSorter>();
            serviceProvider.Add<IComponentPruner, ComponentPruner>();
            serviceProvider.Add<ISecurityMerger, SecurityMerger>();
            serviceProvider.Add<IExtensionRemover, WebhookSchemaExtractor>();
            serviceProvider.Add<IPrimitiveTypeExtractor, PrimitiveTypeExtractor>();
            serviceProvider.Add<IObjectTypeExtractor>(provider =>
            {
                // The classifier, options and schema helper are fetched once here and shared by
                // both mappers. Property mapping and object extraction therefore classify schemas
                // with the same rule list.
                var classifier = provider.Get<ISchemaClassifier>();
                var generationOptions = provider.Get<GenerationOptions>();
                var schemaHelper = provider.Get<SchemaHelper>();
                // Both mappers are handed to the property mapper in this order: the default mapper
                // first, then the allOf processor.
                var mappers = new List<ISchemaTypeMapper>
                {
                    new DefaultSchemaTypeMapper(generationOptions, classifier, schemaHelper),
                    new AllOfSchemaProcessor(generationOptions, classifier, schemaHelper)
                };
                var propertyMapper = new SchemaPropertyMapper(classifier, mappers);
                return new ObjectTypeExtractor(classifier, propertyMapper);
            });
            serviceProvider.Add<IArrayTypeExtractor, ArrayTypeExtractor>();
            serviceProvider.Add<IEnumTypeExtractor, SchemaModelBuilder>();
            serviceProvider.Add<IReferenceTypeExtractor, ReferenceTypeExtractor>();
            serviceProvider.Add<IComposedTypeExtractor, ComposedTypeExtractor>();
            serviceProvider.Add<IFallbackTypeExtractor, FallbackTypeExtractor>();
            serviceProvider.Add<IDictionaryTypeExtractor, DictionaryTypeExtractor>();
        }
    }
}
