/*
 * Wires the OpenAPI processing pipeline into a ServiceProvider by mapping each interface to its
 * implementation, so callers such as OpenApiLoader can resolve IDocumentGeneratorBase and
 * IHttpDocumentReader by type. Most entries are plain interface-to-type pairs. Those whose
 * implementation needs specific constructor arguments use factory lambdas, which pull dependencies
 * from the provider passed to them. The schema classifier and the object type extractor are
 * assembled from explicit lists, and the order of those lists is part of their behaviour.
 */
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
            // Passing null means the ItemBag registration below falls back to a fresh default
            // ItemBag.
            RegisterServices(serviceProvider, null);
        }

        /// <summary>
        /// Adds the OpenAPI processing services to the service provider with custom options
        /// </summary>
        /// <param name="serviceProvider">The service provider</param>
        /// <param name="options">Custom options</param>
        public static void RegisterServices(ServiceProvider serviceProvider, ItemBag? options)
        {
            // The lambda captures options. A caller-supplied ItemBag, such as the one
            // OpenApiLoader.Load passes with its StrictMode, is handed out as given; only a null
            // one is replaced by new ItemBag().
            serviceProvider.Add<ItemBag>(provider => options ?? new ItemBag());
            // This is the entry point OpenApiLoader resolves to turn a parsed OpenApiDocument into
            // an ApiSpecification.
            serviceProvider.Add<IDocumentGeneratorBase, DocumentGenerator>();
            serviceProvider.Add<IDocumentAssembler, ReachableSchemaCollector>();
            serviceProvider.Add<SchemaHelper, SchemaNameResolver>();
            serviceProvider.Add<ISchemaRegistry, RuleBasedTypeExtractor>();
            serviceProvider.Add<IInitializationStep, PrimitiveTypeRegistrar>();
            serviceProvider.Add<IDocumentProcessor, DocumentTransformer>();
            // GenerationOptions is served by SchemaTypeRegistry, and the factory lambdas below
            // resolve it by that key.
            serviceProvider.Add<GenerationOptions, SchemaTypeRegistry>();
            // The classifier receives the rules in this order: reference, enum and free-form first,
            // then the array, composite, dictionary and object shapes, and primitive last. It asks
            // them by Priority; the order here only settles rules of equal priority.
            serviceProvider.Add<ISchemaClassifier>(provider => new SchemaTypeResolver(new List<SchemaRuleBase>
            {
                new ReferenceSchemaRule(),
                new EnumSchemaRule(),
                new FreeFormSchemaRule(),
                new ArraySchemaRule(),
                new CompositeSchemaRule(),
                new DictionarySchemaRule(),
                new ObjectSchemaRule(),
                new PrimitiveSchemaRule()
            }));
            serviceProvider.Add<IAllOfPropertyMerger, InheritedPropertyMerger>();
            serviceProvider.Add<ITypeCategorizer, ReferenceResolver>();
            serviceProvider.Add<IRootTypeDetector, SchemaCycleMarker>();
            serviceProvider.Add<IExternalReferenceResolver, ExternalReferenceResolver>();
            serviceProvider.Add<ICanonicalPathUpdater, TypeNameResolver>();
            serviceProvider.Add<IDocumentHydrator, SchemaHydrator>();
            // This lambda and the next few build a chain by hand: the schema type extractor takes
            // options and the hydrator, the response and parameter mappers take the schema type
            // extractor, and the operation collector takes all of them plus the sorter.
            serviceProvider.Add<ISchemaTypeExtractor>(provider => new SchemaTypeExtractor(provider.Get<GenerationOptions>(), provider.Get<IDocumentHydrator>()));
            serviceProvider.Add<IResponseExtractor>(provider => new OperationResponseExtractor(provider.Get<GenerationOptions>(), provider.Get<ISchemaTypeExtractor>()));
            serviceProvider.Add<IParameterMapper>(provider => new ParameterFactory(provider.Get<ISchemaTypeExtractor>()));
            serviceProvider.Add<ISchemaSorter, ParameterNameResolver>();
            serviceProvider.Add<IOperationCollector>(provider => new App.OpenApi.Filters.OperationExtractor(provider.Get<GenerationOptions>(), provider.Get<IResponseExtractor>(), provider.Get<IParameterMapper>(), provider.Get<ISchemaSorter>()));
            // OpenApiLoader.Load resolves this reader only for absolute http or https sources, and
            // blocks on its ReadAsync result.
            serviceProvider.Add<IHttpDocumentReader, HttpStringClient>();
            serviceProvider.Add<ISchemaRegistrationPolicy, SchemaRegistrationFilter>();
            serviceProvider.Add<ISchemaResolver, AdditionalPropertiesInliner>();
            serviceProvider.Add<IPathNormalizer, DocumentSchemaWalker2>();
            serviceProvider.Add<IServerFilter, RequestBodySchemaProcessor>();
            serviceProvider.Add<IParameterFixer, ResponseSchemaProcessor>();
            serviceProvider.Add<IResponseCleaner, DocumentSchemaVisitor>();
            serviceProvider.Add<ITagSorter, NestedSchemaWalker>();
            serviceProvider.Add<IComponentPruner, DocumentSchemaWalker>();
            serviceProvider.Add<ISecurityMerger, RequestBodySchemaVisitor>();
            serviceProvider.Add<IExtensionRemover, WebhookSchemaExtractor>();
            serviceProvider.Add<IPrimitiveTypeExtractor, ParameterSchemaEmitter>();
            // Get<ISchemaClassifier>() is called once in this lambda, so both mappers, the
            // property extractor and the unwrapper all receive that same resolved classifier.
            serviceProvider.Add<IObjectTypeExtractor>(provider =>
            {
                var classifier = provider.Get<ISchemaClassifier>();
                var generationOptions = provider.Get<GenerationOptions>();
                var schemaHelper = provider.Get<SchemaHelper>();
                // The list keeps the default mapper ahead of the allOf processor, and
                // RuleBasedObjectExtractor receives them in that order.
                var mappers = new List<ISchemaTypeMapper>
                {
                    new DefaultSchemaTypeMapper(generationOptions, classifier, schemaHelper),
                    new AllOfSchemaProcessor(generationOptions, classifier, schemaHelper)
                };
                var propertyMapper = new RuleBasedObjectExtractor(classifier, mappers);
                // CompositionUnwrapper is the outer layer and delegates to the rule-based property
                // extractor it wraps.
                return new CompositionUnwrapper(classifier, propertyMapper);
            });
            // The remaining extractor interfaces are each bound to one concrete type with no
            // custom construction.
            serviceProvider.Add<IArrayTypeExtractor, ArraySchemaRegistrar>();
            serviceProvider.Add<IEnumTypeExtractor, SchemaModelBuilder>();
            serviceProvider.Add<IReferenceTypeExtractor, EnumTypeExtractor>();
            serviceProvider.Add<IComposedTypeExtractor, SchemaReferenceRegistrar>();
            serviceProvider.Add<IFallbackTypeExtractor, FreeFormTypeExtractor>();
            serviceProvider.Add<IDictionaryTypeExtractor, DictionaryTypeExtractor>();
        }
    }
}
