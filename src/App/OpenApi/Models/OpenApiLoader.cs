using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Filters;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using SimpleServiceProvider;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Loads OpenAPI sources into API specifications with proper dependency injection
    /// </summary>
    internal static class OpenApiLoader
    {
        /// <summary>
        /// Optional factory used to create the service provider
        /// </summary>
        internal static Func<ItemBag?, ServiceProvider>? ServiceProviderFactory { get; set; }

        /// <summary>
        /// Creates a service provider with the OpenAPI services registered
        /// </summary>
        /// <returns>Configured ServiceProvider</returns>
        private static ServiceProvider CreateServiceProvider()
        {
            return CreateServiceProvider(null);
        }

        /// <summary>
        /// Creates a service provider with the OpenAPI services registered
        /// </summary>
        /// <param name="options">Custom options</param>
        /// <returns>Configured ServiceProvider</returns>
        private static ServiceProvider CreateServiceProvider(ItemBag? options)
        {
            // When a factory is set, it replaces the default registration entirely, and the
            // options are passed to it unchanged.
            if (ServiceProviderFactory != null)
                return ServiceProviderFactory(options);

            var serviceProvider = new ServiceProvider();
            ServiceRegistration.RegisterServices(serviceProvider, options);
            return serviceProvider;
        }

        /// <summary>
        /// Loads an API specification from a URL, file path, or direct content
        /// </summary>
        /// <param name="source">URL, file path, or direct OpenAPI content</param>
        /// <returns>API specification</returns>
        public static ApiSpecification Load(string source)
        {
            return Load(source, false);
        }

        /// <summary>
        /// Loads an API specification with strict validation option
        /// </summary>
        /// <param name="source">URL, file path, or direct OpenAPI content</param>
        /// <param name="strictMode">If true, throws on any parsing errors. If false, handles gracefully.</param>
        /// <returns>API specification</returns>
        public static ApiSpecification Load(string source, bool strictMode)
        {
            // Null and empty are rejected before any of the detection below, so they are never
            // mistaken for inline content.
            if (string.IsNullOrEmpty(source))
                throw new ArgumentException("OpenAPI source cannot be null or empty", nameof(source));

            // Check if it's a valid URL
            if (Uri.TryCreate(source, UriKind.Absolute, out var uri) && 
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var serviceProvider = CreateServiceProvider();
                var apiParser = serviceProvider.Get<IHttpDocumentReader>();
                // Blocks on the asynchronous download. Only absolute http and https addresses
                // reach this point; other schemes such as file fall through to the path checks.
                var openApiContent = apiParser.ReadAsync(uri.ToString()).GetAwaiter().GetResult();
                return LoadContent(openApiContent, strictMode);
            }

            // Check if it's likely a file path (has extension or is a valid path)
            bool isLikelyFilePath = source.EndsWith(".json", StringComparison.OrdinalIgnoreCase) || 
                                  source.EndsWith(".yaml", StringComparison.OrdinalIgnoreCase) || 
                                  source.EndsWith(".yml", StringComparison.OrdinalIgnoreCase) ||
                                  Path.IsPathRooted(source);
            
            // A name with a .json, .yaml or .yml extension, or a rooted path, is read from disk
            // only if it exists. Otherwise the next check throws, instead of treating the name as
            // inline text.
            if (isLikelyFilePath && File.Exists(source))
            {
                var content = File.ReadAllText(source);
                return LoadContent(content, strictMode);
            }
            
            // If it looks like a file path but doesn't exist, throw an error
            if (isLikelyFilePath || Path.IsPathRooted(source))
            {
                throw new FileNotFoundException($"OpenAPI file not found: {source}", source);
            }

            // Check if it looks like JSON/YAML content (contains typical OpenAPI markers)
            // But first verify it's not a file path
            var hasPathSeparator = source.Contains(Path.DirectorySeparatorChar) || source.StartsWith("./") || source.StartsWith("../");
            // A relative path with a separator is read as a file only when it contains no brace or
            // double quote, so inline JSON containing slashes is not mistaken for a path. Anything
            // left over, including a missing relative file, is parsed as content.
            if (hasPathSeparator)
            {
                // Might be a relative path
                if (!source.Contains("{") && !source.Contains("\"") && File.Exists(source))
                {
                    var content = File.ReadAllText(source);
                    return LoadContent(content, strictMode);
                }
            }

            // Assume it's direct content
            return LoadContent(source, strictMode);
        }

        /// <summary>
        /// Loads an API specification from direct JSON/YAML content
        /// </summary>
        /// <param name="openApiContent">OpenAPI JSON or YAML content</param>
        /// <returns>API specification</returns>
        public static ApiSpecification LoadContent(string openApiContent)
        {
            return LoadContent(openApiContent, false);
        }

        /// <summary>
        /// Loads an API specification from content with strict validation option
        /// </summary>
        /// <param name="openApiContent">OpenAPI JSON or YAML content</param>
        /// <param name="strictMode">If true, throws on any parsing errors. If false, handles gracefully.</param>
        /// <returns>API specification</returns>
        public static ApiSpecification LoadContent(string openApiContent, bool strictMode)
        {
            if (string.IsNullOrEmpty(openApiContent))
                throw new ArgumentException("OpenAPI content cannot be null or empty", nameof(openApiContent));

            // Parsing happens before the provider is built, so malformed input fails without any
            // services being created.
            var openApiDocument = ParseOpenApiDocument(openApiContent, strictMode);
            var serviceProvider = CreateServiceProvider();
            // The provider built here gets the default options, so strict mode is set on its
            // ItemBag after construction for the generator to see.
            serviceProvider.Get<ItemBag>().StrictMode = strictMode;
            return serviceProvider.Get<IDocumentGeneratorBase>().Generate(openApiDocument);
        }

        /// <summary>
        /// Loads an API specification from an OpenApiDocument
        /// </summary>
        /// <param name="document">OpenAPI document</param>
        /// <returns>API specification</returns>
        public static ApiSpecification Load(OpenApiDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            // This overload never sets strict mode, so generation runs with a default ItemBag.
            return CreateServiceProvider().Get<IDocumentGeneratorBase>().Generate(document);
        }

        /// <summary>
        /// Parses OpenAPI content into OpenApiDocument
        /// </summary>
        private static OpenApiDocument ParseOpenApiDocument(string openApiContent, bool strictMode = false)
        {
            try
            {
                var reader = new OpenApiStringReader();
                var document = reader.Read(openApiContent, out var diagnostic);
                
                // In strict mode, throw on any significant errors
                if (diagnostic.Errors.Any() && strictMode)
                {
                    var errorMessages = string.Join("; ", diagnostic.Errors.Select(e => e.Message));
                    throw new InvalidOperationException($"OpenAPI document parsing failed: {errorMessages}");
                }
                
                return document;
            }
            catch (FormatException ex) when (ex.Message.Contains("was not recognized as a valid Boolean"))
            {
                throw new NotSupportedException(
                    "OpenAPI 3.1 is not yet supported. The document appears to use OpenAPI 3.1 syntax " +
                    "(e.g., exclusiveMaximum/exclusiveMinimum as numbers instead of booleans). " +
                    "Please use OpenAPI 3.0 format.", 
                    ex);
            }
            catch (Exception ex) when (!(ex is InvalidOperationException || ex is NotSupportedException))
            {
                throw new InvalidOperationException($"Failed to parse OpenAPI content: {ex.Message}", ex);
            }
        }

        internal static ApiSpecification Load(string openApiContent, ItemBag options)
        {
            if (string.IsNullOrEmpty(openApiContent))
                throw new ArgumentException("OpenAPI content cannot be null or empty", nameof(openApiContent));

            // Strict mode comes from the supplied options, and those same options are registered
            // as the provider's ItemBag. Nothing needs to be set afterwards.
            var openApiDocument = ParseOpenApiDocument(openApiContent, options.StrictMode);
            var serviceProvider = CreateServiceProvider(options);
            return serviceProvider.Get<IDocumentGeneratorBase>().Generate(openApiDocument);
        }
    }

    /// <summary>
    /// The result of generation: the schema definitions as Segments and the operations as Links.
    /// Both lists start empty rather than null.
    /// </summary>
    internal class ApiSpecification
    {
        public List<SchemaDefinition> Segments { get; set; } = new List<SchemaDefinition>();
        public List<OperationItem> Links { get; set; } = new List<OperationItem>();

        public List<SchemaDefinition> GetSegments() => Segments;
        public void SetSegments(List<SchemaDefinition> value) => Segments = value;
        public List<OperationItem> GetLinks() => Links;
        public void SetLinks(List<OperationItem> value) => Links = value;
    }
}
