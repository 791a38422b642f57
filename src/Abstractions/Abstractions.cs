/*
 * Turns an OpenAPI source into a populated Definition by loading the document, building a service
 * container and running the registered emitters and generation runner in a fixed sequence.
 * OpenApiLoaderBase drives the flow: Load extracts and checks the document, creates the context
 * and options, and builds services from CoreServiceRegistrar plus subclass additions. It then
 * processes the schemas into type, operation and model descriptors and cross-links the model and
 * operation handlers. The loader fills its protected properties during Load, in that order, so
 * subclasses can read them from the OnExtracted and OnLoaded hooks. ValidationResult and
 * UnionValidationEntry hold the outcome of validating union types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Annotations;
using ApiClientGeneration;
using App.Bootstrap;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace Abstractions
{
    /// <summary>
    /// The factories set the overall flag, counts and message but leave Entries empty; per-union
    /// entries are added afterwards through AddEntry.
    /// </summary>
    internal class ValidationResult
    {
        public bool IsValid { get; set; }

        public List<string> Errors { get; set; } = new List<string>();

        public List<string> Warnings { get; set; } = new List<string>();

        public int UnionCount { get; set; }

        public int ValidatedCount { get; set; }

        public string Message { get; set; } = "";

        public List<UnionValidationEntry> Entries { get; set; } = new List<UnionValidationEntry>();

        /// <summary>
        /// UnionCount and ValidatedCount both take the same count. A null or empty message falls
        /// back to generated text, so a count of 3 gives "All 3 union type(s) validated
        /// successfully".
        /// </summary>
        public static ValidationResult CreateSuccess(int count, string message = "")
        {
            ValidationResult result = new ValidationResult();
            result.IsValid = true;
            result.UnionCount = count;
            result.ValidatedCount = count;
            result.Message = string.IsNullOrEmpty(message) ? string.Format("All {0} union type(s) validated successfully", count) : message;
            return result;
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes to it show up in Errors. It
        /// must be non-null because errors.Count feeds the message: 2 errors over 5 unions gives
        /// "Validation failed: 2 error(s) found in 5 union type(s)".
        /// </summary>
        public static ValidationResult CreateFailure(List<string> errors, int unionCount, int validatedCount = 0)
        {
            ValidationResult result = new ValidationResult();
            result.IsValid = false;
            result.Errors = errors;
            result.UnionCount = unionCount;
            result.ValidatedCount = validatedCount;
            result.Message = string.Format("Validation failed: {0} error(s) found in {1} union type(s)", errors.Count, unionCount);
            return result;
        }

        /// <summary>
        /// Null lists become fresh empty lists so GetSummary can read Count safely. An entry's
        /// IsValid does not change the result's IsValid or counts, and repeated names are appended
        /// as separate entries.
        /// </summary>
        public void AddEntry(string name, bool isValid, List<string> errors = null, List<string> warnings = null)
        {
            List<UnionValidationEntry> entries = Entries;
            UnionValidationEntry entry = new UnionValidationEntry();
            entry.Name = name;
            entry.IsValid = isValid;
            entry.Errors = errors ?? new List<string>();
            entry.Warnings = warnings ?? new List<string>();
            entries.Add(entry);
        }
    }

    internal class UnionValidationEntry
    {
        public string Name { get; set; } = "";

        public bool IsValid { get; set; }

        public List<string> Errors { get; set; } = new List<string>();

        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>
        /// A valid entry mentions warnings only when there are any, and an invalid entry reports
        /// only its error count. For example, valid "Pet" with 2 warnings gives "'Pet': Valid (2
        /// warning(s))", and invalid "Pet" with 1 error gives "'Pet': Invalid (1 error(s))".
        /// </summary>
        public string GetSummary()
        {
            if (IsValid)
            {
                string warningText = (Warnings.Any() ? string.Format(" ({0} warning(s))", Warnings.Count) : "");
                return "'" + Name + "': Valid" + warningText;
            }

            return string.Format("'{0}': Invalid ({1} error(s))", Name, Errors.Count);
        }
    }

    internal static class ServiceRegistrations
    {
        /// <summary>
        /// CreateServices reaches the core registrations through this method.
        /// </summary>
        public static void RegisterServices(SimpleServiceProvider.ServiceProvider provider)
        {
            CoreServiceRegistrar.RegisterCoreServices(provider);
        }
    }

    /// <summary>
    /// Keeps the Definition given at construction. Nothing here calls the abstract hooks or fixes
    /// their order.
    /// </summary>
    internal abstract class ProcessorBase
    {
        protected readonly Definition Context;

        protected abstract void ProcessOperations(List<OperationModel> operations);

        protected abstract ITypeReference BuildResult(ResponseModel response);

        protected abstract void Complete();

        protected ProcessorBase(Definition context)
        {
            this.Context = context;
        }
    }

    /// <summary>
    /// The protected properties have private setters and are assigned only inside Load, so they
    /// hold default values until Load has reached the step that sets each one.
    /// </summary>
    internal abstract class OpenApiLoaderBase<TOptions> where TOptions : class
    {
        protected SimpleServiceProvider.ServiceProvider Services { get; private set; }

        protected Definition Context { get; private set; }

        protected ContextStore Diagnostics { get; private set; }

        protected TOptions Options { get; private set; }

        protected TypeDescriptor ModelsStream { get; private set; }

        protected TypeDescriptor TypesStream { get; private set; }

        protected TypeDescriptor OperationsStream { get; private set; }

        protected abstract TOptions CreateOptions();

        protected abstract Definition CreateContext();

        protected abstract void ConfigureServices(SimpleServiceProvider.ServiceProvider services, TOptions options);

        protected abstract void OnExtracted(ApiSpecification specification);

        protected abstract void OnLoaded(ApiSpecification specification);

        /// <summary>
        /// Order matters: Diagnostics is taken from Services, and ProcessSpecification needs
        /// Context, Options, Services and Diagnostics already set. Both hooks run after processing,
        /// OnExtracted first, and receive the same specification. The Context returned is the one
        /// created during this call.
        /// </summary>
        public Definition Load(string openApiSource, TOptions options = null, IOpenApiOptions openApiOptions = null)
        {
            ApiSpecification specification = ExtractDocument(openApiSource, openApiOptions);
            ValidateExtraction(specification);
            Context = CreateContext();
            TOptions resolvedOptions = options;
            if (options == null) resolvedOptions = CreateOptions();
            Options = resolvedOptions;
            // Filter settings are reused only when the supplied options object is also an
            // OperationFilterSettings. Otherwise, including when it is null, a default instance is
            // registered.
            OperationFilterSettings filterSettings = (openApiOptions as OperationFilterSettings) ?? new OperationFilterSettings();
            Services = CreateServices(Context, Options, filterSettings);
            Diagnostics = Services.Get<ContextStore>();
            AngularOptions angularOptions = Options as AngularOptions;
            // The flag is assigned only for AngularOptions, and any other options type leaves
            // ContextStore's value untouched.
            if (angularOptions != null) Diagnostics.IsRequired = angularOptions.UseAuthentication();
            ProcessSpecification(specification);
            OnExtracted(specification);
            OnLoaded(specification);
            return Context;
        }

        /// <summary>
        /// An empty source is rejected here, before any options are checked or anything is loaded.
        /// </summary>
        protected virtual ApiSpecification ExtractDocument(string openApiSource, IOpenApiOptions openApiOptions = null)
        {
            if (string.IsNullOrEmpty(openApiSource))
            {
                throw new ArgumentException("OpenAPI source cannot be null or empty", "openApiSource");
            }

            // Both branches require openApiOptions to be non-null, so a null options object always
            // takes the direct-load path below. When either filter is set, the source is first
            // resolved to raw text and loaded with a settings bag instead of the source string.
            if (openApiOptions != null && openApiOptions.OperationFilter != null || openApiOptions != null && openApiOptions.HeaderFilter != null)
            {
                string content = ReadSource(openApiSource);
                ItemBag bag = new ItemBag();
                // The bag receives three items in a fixed order: the flag from the options, then
                // the operation filter, then the header filter.
                bag.SetEnabled(openApiOptions.IsEnabled);
                bag.SetOperationFilter(openApiOptions.OperationFilter);
                bag.SetHeaderFilter(openApiOptions.HeaderFilter);
                ItemBag settings = bag;
                return OpenApiLoader.Load(content, settings);
            }

            // With no options object the flag passed to the loader is false.
            bool flag = openApiOptions != null ? openApiOptions.IsEnabled : false;
            return OpenApiLoader.Load(openApiSource, flag);
        }

        /// <summary>
        /// Resolves a source to document text. An http or https URL is fetched, a spec extension or
        /// rooted path is read from disk, and a relative path is read if the file exists. Anything
        /// else is returned unchanged as inline content, so "{...}" passes through as is.
        /// </summary>
        private string ReadSource(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentException("OpenAPI source cannot be null or empty", "source");
            }

            Uri uri;
            if (Uri.TryCreate(source, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // A separate container is built just for the reader, because Load calls
                // ExtractDocument before the loader's own Services exists.
                SimpleServiceProvider.ServiceProvider provider = new SimpleServiceProvider.ServiceProvider();
                App.OpenApi.Models.ServiceRegistration.RegisterServices(provider, null);
                IHttpDocumentReader reader = provider.Get<IHttpDocumentReader>();
                // Blocking with GetAwaiter().GetResult rethrows a failure from the read as its
                // original exception rather than wrapped in an AggregateException.
                return reader.ReadAsync(uri.ToString()).GetAwaiter().GetResult();
            }

            bool hasSpecExtension = source.EndsWith(".json", StringComparison.OrdinalIgnoreCase) || source.EndsWith(".yaml", StringComparison.OrdinalIgnoreCase) || source.EndsWith(".yml", StringComparison.OrdinalIgnoreCase);
            if (hasSpecExtension || Path.IsPathRooted(source))
            {
                // A missing file whose name has a spec extension or a rooted path throws, so
                // "api.yaml" that does not exist never falls through to being parsed as inline
                // text.
                if (File.Exists(source))
                {
                    return File.ReadAllText(source);
                }
                if (hasSpecExtension || Path.IsPathRooted(source))
                {
                    throw new FileNotFoundException("OpenAPI file not found: " + source, source);
                }
            }

            // Only sources without a spec extension or root get this far. The brace and quote
            // checks keep inline JSON that contains a separator from being read as a path, and a
            // missing relative file falls through.
            if (source.Contains(Path.DirectorySeparatorChar) || source.StartsWith("./") || source.StartsWith("../"))
            {
                if (!source.Contains("{") && !source.Contains("\"") && File.Exists(source))
                {
                    return File.ReadAllText(source);
                }
            }

            // The text returned here goes straight to OpenApiLoader.Load as document content.
            return source;
        }

        /// <summary>
        /// Only null collections fail: missing segments report "missing types" and missing links
        /// report "missing operations", while empty lists pass.
        /// </summary>
        protected virtual void ValidateExtraction(ApiSpecification extractionResult)
        {
            if (extractionResult == null)
            {
                throw new ArgumentNullException("extractionResult");
            }

            if (extractionResult.GetSegments() == null)
            {
                throw new InvalidOperationException("OpenAPI extraction failed: missing types");
            }

            if (extractionResult.GetLinks() == null)
            {
                throw new InvalidOperationException("OpenAPI extraction failed: missing operations");
            }
        }

        /// <summary>
        /// Core registrations go in first, then the context and filter settings, and the subclass's
        /// ConfigureServices runs last with all shared entries in place.
        /// </summary>
        protected virtual SimpleServiceProvider.ServiceProvider CreateServices(Definition context, TOptions options, OperationFilterSettings filterSettings)
        {
            SimpleServiceProvider.ServiceProvider provider = new SimpleServiceProvider.ServiceProvider();
            ServiceRegistrations.RegisterServices(provider);
            provider.Add<Definition>(context);
            provider.Add<OperationFilterSettings>(filterSettings);
            ConfigureServices(provider, options);
            return provider;
        }

        /// <summary>
        /// Schemas are emitted first, then enums. The root type is extracted and stored as
        /// Diagnostics.PrimaryType before the operation definition is built, and the model
        /// definition takes that root type as input. Options that are not AngularOptions are
        /// replaced by a default AngularOptions for the emitters.
        /// </summary>
        private void ProcessSpecification(ApiSpecification specification)
        {
            List<SchemaDefinition> schemas = specification.GetSegments();
            App.Files.IOperationRegistry registry = Services.Get<App.Files.IOperationRegistry>();
            AngularOptions angularOptions = (Options as AngularOptions) ?? new AngularOptions();
            Services.Get<IModelEmitter>().GenerateSchemas(Context, schemas);
            Services.Get<IEnumEmitter>().EmitEnums(Context, schemas, angularOptions);
            IComponentExtractor typeCollector = Services.Get<IComponentExtractor>();
            TypesStream = typeCollector.ExtractRootType(Context, schemas);
            Diagnostics.PrimaryType = TypesStream;
            OperationsStream = registry.BuildDefinition(Context, schemas, angularOptions);
            ITypeDefinitionWriter definitionWriter = Services.Get<ITypeDefinitionWriter>();
            ModelsStream = definitionWriter.EmitDefinition(Context, schemas, angularOptions, TypesStream);
            // Cross-wiring happens only when both descriptors exist: the models handler forwards
            // emitted items to the operations stream and the operations handler forwards them to
            // the models stream.
            if (OperationsStream != null && ModelsStream != null)
            {
                ((ISubscribable<ExtractedItem>)ModelsStream.GetHandler()).Configure(new Action<IEmitArgs>(ForwardToOperations));
                ((ISubscribable<ExtractedItem>)OperationsStream.GetHandler()).Configure(new Action<IEmitArgs>(ForwardToModels));
            }

            // Dictionary types are written from the registry's resolved types only when an
            // operation definition was produced.
            if (OperationsStream != null)
            {
                Services.Get<ITypeWriter>().WriteDictionaryTypes(registry.ResolvedTypes);
            }

            // The runner starts only after emitters, descriptors and forwarding are in place. The
            // SymbolResolver fetched afterwards is not kept.
            Services.Get<IGenerationRunner>().Run();
            Services.Get<SymbolResolver>();
        }

        protected OpenApiLoaderBase()
        {
        }

        /// <summary>
        /// The arguments are cast to IFilterSink, so arguments of any other type throw
        /// InvalidCastException.
        /// </summary>
        private void ForwardToOperations(IEmitArgs args)
        {
            ((IFilterSink<IEmitArgs>)args).Add(OperationsStream);
        }

        private void ForwardToModels(IEmitArgs args)
        {
            ((IFilterSink<IEmitArgs>)args).Add(ModelsStream);
        }
    }

    internal static class CoreServiceRegistrar
    {
        /// <summary>
        /// Registers each core service contract with its implementation on the given provider, with
        /// a few concrete types registered under their own type.
        /// </summary>
        public static void RegisterCoreServices(SimpleServiceProvider.ServiceProvider provider)
        {
            provider.Add<ContextStore>();
            provider.Add<OperationConverter>();
            provider.Add<IReferenceResolver2, ReferenceResolver>();
            provider.Add<INullablePropertyHelper, TypeReferenceWriter>();
            provider.Add<SymbolResolver, SchemaTypeMapper>();
            provider.Add<IReferenceTypeBuilder, ReferenceTypeBuilder>();
            provider.Add<ISchemaMapper, UnionTypeResolver>();
            provider.Add<App.Files.ISchemaTypeMapper, UnionTypeMapper>();
            provider.Add<OperationGrouper>();
            provider.Add<App.Files.IOperationRegistry>();
            provider.Add<IPathParser, PathParser>();
            provider.Add<ICaseConverter, CaseConverter>();
            provider.Add<IResponseParser, ResponseParser>();
            provider.Add<IRequestBodyParser, RequestBodyParser>();
            provider.Add<IComponentParser, ComponentParser>();
            provider.Add<OpenApiReact.TypeNameResolver>();
            provider.Add<IEnumEmitter, SchemaEnumEmitter>();
            provider.Add<IClientWriter, ClientWriter>();
            provider.Add<IFileWriter, FileWriter>();
            provider.Add<IModelEmitter, ModelEmitter>();
            provider.Add<IComponentExtractor, TypeCollector>();
            provider.Add<ITypeWriter, DictionaryTypesWriter>();
            provider.Add<ICycleDetector, CycleDetector>();
            provider.Add<ITypeReferenceResolver, ServerEmitter>();
            provider.Add<IExtractedTypeMapper, ApiClientGeneration.ItemResolver>();
            provider.Add<ITypeEmitter, ResponseEmitter>();
            provider.Add<IUnionNameResolver, UnionNameResolver>();
            provider.Add<ITypeDefinitionWriter, TypeDefinitionWriter>();
            provider.Add<IIdentifierEscaper, IdentifierQuoter>();
            provider.Add<TypeMapper, StringFormatter>();
            provider.Add<ApiClientGeneration.NameResolver, NameNormalizer>();
            provider.Add<IKnownReferenceCheck, KnownReferenceMatcher>();
            provider.Add<IDocumentationWriter, DocumentationWriter>();
            // Resolving ILogger is used as a probe, and any exception from Get, not only a missing
            // registration, makes FeatureFlags the ILogger registration.
            try
            {
                provider.Get<ILogger>();
            }
            catch
            {
                provider.Add<ILogger, FeatureFlags>();
            }
            provider.Add<ParameterCollector, EnumEmitter>();
            provider.Add<ParameterFilter, ModelValidator>();
            provider.Add<IReferenceResolver, SchemaReferenceResolver>();
            provider.Add<IDiscriminatorResolver, DiscriminatorResolver>();
            provider.Add<ArrayParameterWriter, PropertyTypeWriter>();
            provider.Add<ObjectParameterWriter, UnionEmitter>();
            provider.Add<PrimitiveParameterWriter, ProjectWriter>();
            provider.Add<ApiClientGeneration.IOperationProcessor, OperationParameterWriter>();
            provider.Add<IGenerationRunner, GenerationRunner>();
            provider.Add<IPostProcessor, EmptyStateHook>();
        }
    }
}
