#pragma warning disable 169
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;
namespace App.Codegen {
    /// <summary>
    /// Names request body schemas for operations and component request bodies. Unlike responses, a
    /// generated name is only set as the Title; registration always uses the media-type path.
    /// </summary>
    internal class RequestBodySchemaProcessor : IServerFilter
    {
        private readonly ISchemaRegistry _schemaRegistry;
        private readonly GenerationOptions _generationOptions;
        public RequestBodySchemaProcessor(ISchemaRegistry schemaRegistry, GenerationOptions generationOptions)
        {
            _schemaRegistry = schemaRegistry;
            _generationOptions = generationOptions;
        }

        public void Process(OpenApiDocument document)
        {
            ProcessPathRequestBodies(document);
            ProcessComponentRequestBodies(document);
        }

        private void ProcessPathRequestBodies(OpenApiDocument document)
        {
            if (document.Paths == null)
                return;

            foreach (var pathPair in document.Paths)
            {
                var path = pathPair.Key;
                var pathItem = pathPair.Value;

                if (pathItem.Operations == null)
                    continue;

                foreach (var operationPair in pathItem.Operations)
                {
                    var operationType = operationPair.Key;
                    var operation = operationPair.Value;

                    // Referenced request bodies are skipped; only inline bodies are processed
                    // here.
                    if (operation.RequestBody != null && operation.RequestBody.Reference == null)
                    {
                        // Build the reference path for this operation's request body
                        var escapedPath = path.Replace("/", "~1");
                        var operationLower = operationType.ToString().ToLower();
                        // e.g. path "/users" with Post gives "#/paths/~1users/post/requestBody".
                        var referencePath = "#/paths/" + escapedPath + "/" + operationLower + "/requestBody";

                        ProcessContent(operation.RequestBody.Content, referencePath);
                    }
                }
            }
        }

        private void ProcessComponentRequestBodies(OpenApiDocument document)
        {
            if (document.Components?.RequestBodies == null)
                return;

            foreach (var requestBodyPair in document.Components.RequestBodies)
            {
                var name = requestBodyPair.Key;
                var requestBody = requestBodyPair.Value;

                // A component request body that is itself a reference is skipped.
                if (requestBody.Reference != null)
                    continue;

                // Build the reference path for this component request body
                var referencePath = "#/components/requestBodies/" + name;

                ProcessContent(requestBody.Content, referencePath);
            }
        }

        private void ProcessContent(IDictionary<string, OpenApiMediaType> content, string path)
        {
            if (content == null)
                return;

            foreach (var contentPair in content)
            {
                var mediaType = contentPair.Key;
                var mediaTypeContent = contentPair.Value;

                // Primitive and simple array checks come first. An empty schema then has its title
                // cleared and is not registered.
                if (mediaTypeContent.Schema != null &&
                    !IsPrimitive(mediaTypeContent.Schema) &&
                    !IsSimpleArray(mediaTypeContent.Schema))
                {
                    // Empty schemas are not extracted
                    if (IsEmptySchema(mediaTypeContent.Schema))
                    {
                        // Clear the title
                        mediaTypeContent.Schema.Title = null;
                    }
                    else
                    {
                        // Check if schema has a title that matches an existing schema
                        if (!string.IsNullOrEmpty(mediaTypeContent.Schema.Title))
                        {
                            // Get serves as an existence probe. If it returns, the title already
                            // names a known schema and nothing is registered. Only
                            // KeyNotFoundException is caught.
                            try
                            {
                                // Check if schema with this title exists
                                _generationOptions.Get(mediaTypeContent.Schema.Title);
                                // Schema exists - don't create a request contract
                            }
                            catch (KeyNotFoundException)
                            {
                                // Title doesn't match any schema - register with title-based name
                                _schemaRegistry.NameSchema(mediaTypeContent.Schema.Title, mediaTypeContent.Schema);
                            }
                        }
                        else
                        {
                            // No title - try to generate name from context path
                            var generatedName = GenerateSchemaName(path);

                            // No existence probe is made for the generated name. The schema is
                            // registered below whether or not a name was generated.
                            if (!string.IsNullOrEmpty(generatedName))
                            {
                                // Set the title to the generated name
                                mediaTypeContent.Schema.Title = generatedName;
                            }

                            // Build the reference path with mediaType
                            var escapedMediaType = mediaType.Replace("/", "~1");
                            // e.g.
                            // "#/paths/~1users/post/requestBody/content/application~1json/schema".
                            var mediaTypePath = path + "/content/" + escapedMediaType + "/schema";

                            // Register the schema for extraction
                            _schemaRegistry.NameSchema(mediaTypePath, mediaTypeContent.Schema);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at type, structure and reference. Unlike the dictionary check in
        /// AdditionalPropertiesInliner, format, pattern, bounds and nullable are not considered, so
        /// an untyped schema with only a format counts as empty.
        /// </summary>
        private bool IsEmptySchema(OpenApiSchema schema)
        {
            // An empty, untyped schema without a reference carries no contract to extract
            if (string.IsNullOrEmpty(schema.Type) &&
                (schema.Properties == null || schema.Properties.Count == 0) &&
                (schema.Enum == null || schema.Enum.Count == 0) &&
                (schema.OneOf == null || schema.OneOf.Count == 0) &&
                (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                (schema.AllOf == null || schema.AllOf.Count == 0) &&
                schema.Items == null &&
                schema.AdditionalProperties == null &&
                schema.Reference == null)
            {
                // Empty/untyped schema - nothing to extract
                return true;
            }

            return false; // Extract everything else
        }

        /// <summary>
        /// Checks if a schema is a simple primitive type that should NOT be extracted
        /// </summary>
        private bool IsPrimitive(OpenApiSchema schema)
        {
            // Keep primitive types inline (string, number, integer, boolean)
            // Don't extract if it's a simple primitive without any structure
            if (!string.IsNullOrEmpty(schema.Type))
            {
                // Only extract complex types (objects, arrays with refs, etc.)
                if (schema.Type == "string" || schema.Type == "number" || schema.Type == "integer" || schema.Type == "boolean")
                {
                    // Check if it has enum values
                    if (schema.Enum == null || schema.Enum.Count == 0)
                    {
                        // Check if it has properties (not primitive)
                        if (schema.Properties == null || schema.Properties.Count == 0)
                        {
                            // Check if it has allOf/oneOf/anyOf (not primitive)
                            if (schema.AllOf == null || schema.AllOf.Count == 0)
                            {
                                if (schema.OneOf == null || schema.OneOf.Count == 0)
                                {
                                    if (schema.AnyOf == null || schema.AnyOf.Count == 0)
                                    {
                                        // It's a primitive without any structure - don't extract
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached for a missing or non-scalar type, or a scalar with enum, properties or a
            // composition. For example, a string enum is extracted.
            return false;
        }

        /// <summary>
        /// Checks if a schema is a simple array of references or primitives
        /// These should NOT be extracted as request contracts
        /// </summary>
        private bool IsSimpleArray(OpenApiSchema schema)
        {
            // Check if it's an array type
            if (schema.Type == "array" && schema.Items != null)
            {
                // If the items have a $ref, it's a simple array
                if (schema.Items.Reference != null)
                {
                    // An array of $ref items stays inline; an array of inline objects is extracted
                    // as a whole.
                    return true;
                }

                // If the items are a simple primitive type, it's also manageable
                if (IsPrimitive(schema.Items))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Extracts schema name from request path for auto-generation
        /// Path format: #/paths/{escaped-path}/{operation}/requestBody
        /// or: #/components/requestBodies/{name}
        /// Returns: "{PathParts}{Operation}Request" or "{Name}Request"
        /// </summary>
        private string GenerateSchemaName(string path)
        {
            // e.g. "#/paths/~1users~1{userId}~1orders/post/requestBody" gives Users, Orders, Post
            // and Request, so "UsersOrdersPostRequest".
            if (path.StartsWith("#/paths/"))
            {
                var segments = path.Split('/');
                if (segments.Length >= 5)
                {
                    var escapedPath = segments[2]; // The ~1 encoded path segment
                    var operation = segments[3];   // get, post, put, delete, patch

                    // Decode the escaped path and extract meaningful parts
                    var unescapedPath = escapedPath.Replace("~1", "/");
                    // Segments that start with "{" or end with "}" are dropped below. The result
                    // is not sanitized: characters other than '-', '_', '.' and space are kept.
                    var pathSegments = unescapedPath.Split('/').Where(s => !string.IsNullOrEmpty(s)).ToList();

                    // Extract meaningful path parts (ignore parameters like {userId})
                    var pathParts = pathSegments
                        .Where(s => !s.StartsWith("{") && !s.EndsWith("}"))
                        .Select(ConvertSegment)
                        .ToList();

                    // Build the schema name: {PathParts}{Operation}Request
                    var parts = new List<string>();
                    // A path made only of parameters still yields a name, e.g. "PostRequest" for
                    // "/{id}" with Post.
                    parts.AddRange(pathParts);
                    parts.Add(ToPascalCase(operation));
                    parts.Add("Request");

                    return string.Join("", parts);
                }
            }
            else if (path.StartsWith("#/components/requestBodies/"))
            {
                // For component request bodies, just use the name
                var requestBodyName = path.Substring("#/components/requestBodies/".Length);
                // e.g. "#/components/requestBodies/create_user" gives "CreateUserRequest".
                return ToPascalCase(requestBodyName) + "Request";
            }

            // Any other path yields null, so the Title stays unset.
            return null;
        }

        private string ToPascalCase(string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Split kebab-case and snake_case and capitalize each word
            var words = str.Split(new[] { '-', '_', '.', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // e.g. "user-profile_v2" gives "UserProfileV2". Only the first letter of each word
            // changes; the rest keep their case.
            return string.Concat(words.Select(CapitalizeFirst));
        }

        private string ConvertSegment(string segment)
        {
            return ToPascalCase(segment);
        }

        private string CapitalizeFirst(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            return char.ToUpper(str[0]) + (str.Length > 1 ? str.Substring(1) : "");
        }
    }
}
