/*
 * Fills a ServiceProvider with this program's service registrations. ITypeNamer and ILogger are
 * probed with Get first, and a default implementation is added only when that Get throws, so a
 * registration made before this call is kept. Every other service is added unconditionally. Most
 * are interface-to-class pairs, one is a factory lambda that resolves its dependencies from the
 * provider each time it runs, and one is a single type. The method keeps no state of its own, and
 * all of its effects land in the provider passed in.
 */
using SimpleServiceProvider;

namespace Annotations
{
    internal static class ServiceBootstrapper
    {
        /// <summary>
        /// Apart from the two probes, nothing is resolved here, so the order of the Add calls below
        /// does not decide what exists when the factory later runs. Calling this twice on one
        /// provider skips the probed defaults the second time but repeats every unconditional Add.
        /// What happens to such duplicates depends on the provider's Add.
        /// </summary>
        public static void RegisterServices(ServiceProvider serviceProvider)
        {
            try
            {
                // The resolved instance is discarded. The call only tests whether ITypeNamer can
                // be resolved, and the empty catch treats any exception as a no.
                serviceProvider.Get<ITypeNamer>();
            }
            catch
            {
                // Any exception from Get leads here, including one thrown while building an
                // ITypeNamer that was already registered. In that case this Add is still made.
                serviceProvider.Add<ITypeNamer, App.OpenApi.Filters.TypeNameFormatter>();
            }
            try
            {
                // Same probe as above, for the unqualified ILogger. This file imports no
                // App.Extensions namespace, so this is a different type from the
                // App.Extensions.ILogger registered further down.
                serviceProvider.Get<ILogger>();
            }
            catch
            {
                // Default for the unqualified ILogger, added only when the probe threw.
                serviceProvider.Add<ILogger, App.Files.FeatureFlags>();
            }
            // The factory asks the provider for IKnownTypeRules and IProjectContext each time it
            // runs, so both must be resolvable then. IProjectContext is added further down this
            // method. NameProviderBase gets OpenApiReact.TypeNameResolver, a different class from
            // the ITypeNamer default above.
            serviceProvider.Add<App.Files.NameProviderBase>((SimpleServiceProvider.ServiceProvider sp) => new OpenApiReact.TypeNameResolver(sp.Get<IKnownTypeRules>(), sp.Get<App.Extensions.IProjectContext>()));
            serviceProvider.Add<App.Extensions.ICommandHandler, App.PropertyTracking.FileGenerationHandler>();
            serviceProvider.Add<IInterfaceSource, App.Files.TypeResolver>();
            serviceProvider.Add<ITypeDeclarationWriter, App.Files.TypeDeclarationWriter>();
            serviceProvider.Add<App.Extensions.ITypeFormatter, App.PropertyTracking.TypeDocumentFormatter>();
            serviceProvider.Add<App.Extensions.ILogSink, App.PropertyTracking.TypeNameResolver>();
            // Kept apart from the unqualified ITypeNameResolver registered further down. With no
            // using for App.Extensions in this file, those two names refer to different service
            // types, each with its own implementation.
            serviceProvider.Add<App.Extensions.ITypeNameResolver, App.PropertyTracking.NamespacePathBuilder>();
            serviceProvider.Add<App.Extensions.ITypeDocumenter, App.Files.TypeDocumenter>();
            serviceProvider.Add<App.Extensions.ITypeDescriptorFactory, App.Files.TypeInfoFactory>();
            serviceProvider.Add<App.Extensions.IDescriptorFactory, App.PropertyTracking.TypeDescriptorFactory>();
            serviceProvider.Add<App.Extensions.IDerivedTypeFinder, App.PropertyTracking.DerivedTypeFinder>();
            serviceProvider.Add<App.Extensions.IFileNameBuilder, App.Files.FileNameBuilder>();
            serviceProvider.Add<App.Extensions.IFileSystem, App.Files.FileSystem>();
            serviceProvider.Add<App.Extensions.IProjectContext, App.PropertyTracking.TypeRegistry>();
            serviceProvider.Add<App.Extensions.IFileChangeNotifier, App.Files.FileChangeNotifier>();
            serviceProvider.Add<App.Extensions.ITypeNameMapper, App.PropertyTracking.TypeNameFormatter>();
            serviceProvider.Add<App.Extensions.IPropertyFilter, App.PropertyTracking.PropertyInclusionFilter>();
            serviceProvider.Add<ITypeNameFormatter, App.Files.TypeTreeBuilder>();
            serviceProvider.Add<ITypeNodeCollector, App.Files.TypeNodeCollector>();
            serviceProvider.Add<IFileCleaner, App.Files.FileCleaner>();
            serviceProvider.Add<App.Extensions.ILogger, App.Files.Logger>();
            serviceProvider.Add<App.Extensions.IStringNormalizer, App.PropertyTracking.RegexNormalizer>();
            serviceProvider.Add<App.Extensions.IPropertyNameResolver, App.PropertyTracking.PropertyNameResolver>();
            serviceProvider.Add<App.Extensions.DelayedHandler, App.PropertyTracking.DeferredHandler>();
            // AssemblyLoader and AssemblyLoaderBase are registered as separate service types with
            // different implementations, so asking for one does not yield the other's class.
            serviceProvider.Add<AssemblyLoader, App.Files.CompositeAssemblyLoader>();
            serviceProvider.Add<AssemblyLoaderBase, App.Files.DefaultAssemblyLoader>();
            serviceProvider.Add<App.Extensions.IProcessExitNotifier, App.PropertyTracking.ProcessExitNotifier>();
            serviceProvider.Add<ITypeNameResolver, App.Files.TypeNameResolver2>();
            serviceProvider.Add<App.Extensions.ITypeNameProvider, App.Files.OverloadSuffixProvider>();
            serviceProvider.Add<App.Extensions.IEntrySource, App.PropertyTracking.ColumnProvider>();
            serviceProvider.Add<App.Extensions.TypeSource, App.PropertyTracking.TypeSourceCollector>();
            serviceProvider.Add<App.Extensions.ITypeDescriptorProvider, App.PropertyTracking.TypeNodeResolver>();
            serviceProvider.Add<IEntityConvention, App.Files.ConventionApplier>();
            serviceProvider.Add<App.Extensions.ITypeConfigurationRegistrar, App.PropertyTracking.TypeConfigurationRegistrar>();
            serviceProvider.Add<IMemberFormatter, App.Files.TypeNameFormatter>();
            serviceProvider.Add<App.Extensions.ResultHandler, App.Files.LoadedModuleInfo>();
            serviceProvider.Add<App.Extensions.IOutputResolver, App.PropertyTracking.CodeComparer>();
            serviceProvider.Add<App.Extensions.ExecuteHandler, App.Files.GenerationPipeline>();
            serviceProvider.Add<App.Extensions.IMissingTypeChecker, App.Files.MissingTypeChecker>();
            serviceProvider.Add<App.Extensions.ITypeDescriptorProvider2, App.Files.TypeDescriptorCollector>();
            serviceProvider.Add<App.Extensions.IParameterTypeFilter, App.PropertyTracking.ParameterTypeResolver>();
            serviceProvider.Add<App.Extensions.IConstructorTemplateFactory, App.PropertyTracking.ConstructorTemplateFactory>();
            // Registered with a single type argument, unlike the interface-to-class pairs around
            // it, so ConstructorModelBuilder is both the service type requested and the only type
            // named.
            serviceProvider.Add<App.Extensions.ConstructorModelBuilder>();
            serviceProvider.Add<App.Extensions.ITypeFilter, App.Files.TypeFilter>();
            serviceProvider.Add<App.Extensions.IInstanceResolver, App.PropertyTracking.InstanceResolver>();
            serviceProvider.Add<App.Extensions.IConstructorLookup, App.PropertyTracking.ParameterProvider>();
            serviceProvider.Add<App.Extensions.IValueGenerator, App.PropertyTracking.DefaultValueGenerator>();
            serviceProvider.Add<App.Extensions.DocumentationProvider, App.PropertyTracking.ConstructorAssignmentGenerator>();
            serviceProvider.Add<App.Extensions.IObjectFactory, App.Files.ObjectFactory>();
            serviceProvider.Add<App.Extensions.IConstructorBodyBuilder, App.PropertyTracking.SuperCallBuilder>();
            serviceProvider.Add<App.Extensions.PropertyRegistryBase, App.PropertyTracking.PropertyTracker>();
            serviceProvider.Add<App.Extensions.IMemberSizer, App.Files.TypeNameProvider>();
            serviceProvider.Add<App.Extensions.IParameterListBuilder, App.PropertyTracking.ParameterListBuilder>();
            serviceProvider.Add<App.Extensions.IArgumentResolver, App.Files.ArgumentResolver>();
            serviceProvider.Add<App.Extensions.IMemberProvider, App.PropertyTracking.MemberProvider>();
            serviceProvider.Add<App.Extensions.IExecutionTimer, App.PropertyTracking.ElapsedTimer>();
            serviceProvider.Add<IEnumDescriptorBuilder, App.Files.EnumDescriptorBuilder>();
            serviceProvider.Add<App.Extensions.ITypeDocumentBuilder, App.PropertyTracking.TypeDocumentBuilder>();
            serviceProvider.Add<App.Extensions.ITypeCollector, App.PropertyTracking.TypeNodeCollector>();
            serviceProvider.Add<App.Extensions.ITypeListSource, App.PropertyTracking.DistinctTypeCollector>();
            serviceProvider.Add<IDeclarationRenderer, App.Files.DeclarationRenderer>();
            serviceProvider.Add<App.Extensions.IItemFactory, App.Files.ArtifactItemFactory>();
            serviceProvider.Add<IExtraTypeSource, App.Files.ItemResolver>();
            serviceProvider.Add<INameProvider, App.Files.SourceFileWriter>();
            serviceProvider.Add<IDefinitionWriter, App.Files.DefinitionWriter>();
            serviceProvider.Add<IAmbiguityChecker, App.Files.AmbiguousTypeResolver>();
            serviceProvider.Add<App.Extensions.IAliasSource, App.PropertyTracking.TypeCatalog>();
            serviceProvider.Add<App.Extensions.IMemberTransformer, App.Files.TokenReplacer>();
        }
    }
}
