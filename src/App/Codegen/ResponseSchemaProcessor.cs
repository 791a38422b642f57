#pragma warning disable 169
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;
namespace App.Codegen {
    /// <summary>
    /// Names response body schemas for every operation response and component response. Primitive
    /// schemas and arrays of references or primitives are left unnamed.
    /// </summary>
    internal class ResponseSchemaProcessor : IParameterFixer
    {
        private readonly ISchemaRegistry _schemaRegistry;
        private readonly GenerationOptions _generationOptions;
        private readonly SchemaHelper _schemaHelper;
        public ResponseSchemaProcessor(ISchemaRegistry schemaRegistry, GenerationOptions generationOptions, SchemaHelper schemaHelper)
        {
            _schemaRegistry = schemaRegistry;
            _generationOptions = generationOptions;
            _schemaHelper = schemaHelper;
        }

        public void Process(OpenApiDocument document)
        {
            // Operation responses are named before component responses, both into the same
            // registry.
            ProcessPathResponses(document);
            ProcessComponentResponses(document);
        }

        private void ProcessPathResponses(OpenApiDocument apiManifest)
        {
            if (apiManifest.Paths == null)
                return;

            foreach (var pathPair in apiManifest.Paths)
            {
                var path = pathPair.Key;
                var pathItem = pathPair.Value;

                if (pathItem.Operations == null)
                    continue;

                foreach (var operationPair in pathItem.Operations)
                {
                    var operationType = operationPair.Key;
                    var operation = operationPair.Value;

                    if (operation.Responses == null)
                        continue;

                    foreach (var responsePair in operation.Responses)
                    {
                        var statusCode = responsePair.Key;
                        var response = responsePair.Value;

                        // Null and referenced responses are skipped here. A response referenced
                        // from this document's components is visited by ProcessComponentResponses
                        // instead.
                        if (response == null || response.Reference != null)
                            continue;

                        // Build the reference path for this response
                        // format: #/paths/{escaped-path}/{operation-lowercase}/responses/{statusCode}
                        var escapedPath = path.Replace("/", "~1");
                        var operationLower = operationType.ToString().ToLower();
                        // e.g. path "/users/{id}", Get, "200" gives
                        // "#/paths/~1users~1{id}/get/responses/200".
                        var referencePath = "#/paths/" + escapedPath + "/" + operationLower + "/responses/" + statusCode;

                        ProcessResponse(response, referencePath);
                    }
                }
            }
        }

        private void ProcessComponentResponses(OpenApiDocument apiManifest)
        {
            if (apiManifest.Components?.Responses == null)
                return;

            foreach (var responsePair in apiManifest.Components.Responses)
            {
                var responseName = responsePair.Key;
                var response = responsePair.Value;

                // Build the reference path for this component response
                var referencePath = "#/components/responses/" + responseName;

                ProcessResponse(response, referencePath);
            }
        }

        private void ProcessResponse(OpenApiResponse response, string path)
        {
            // A response without content, such as a typical 204, contributes nothing.
            if (response.Content == null)
                return;

            foreach (var contentPair in response.Content)
            {
                var mediaType = contentPair.Key;
                var mediaTypeContent = contentPair.Value;

                if (mediaTypeContent.Schema != null &&
                    !IsPrimitive(mediaTypeContent.Schema) &&
                    !IsSimpleArray(mediaTypeContent.Schema))
                {
                    // Primitive and simple array schemas stay inline
                    // All other schemas: create named response contract

                    // Check if schema has a title that matches an existing schema
                    if (!string.IsNullOrEmpty(mediaTypeContent.Schema.Title))
                    {
                        // Get serves as an existence probe. If it returns, the title already names
                        // a known schema and nothing is registered. Only KeyNotFoundException is
                        // caught; any other exception propagates.
                        try
                        {
                            // Check if schema with this title exists
                            _generationOptions.Get(mediaTypeContent.Schema.Title);
                            // Schema exists - don't create a response contract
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

                        // Null when the path has fewer than six segments or only parameters, e.g.
                        // "/" or "/{id}"; the media-type path below is then used.
                        if (!string.IsNullOrEmpty(generatedName))
                        {
                            // Set the title to the generated name
                            mediaTypeContent.Schema.Title = generatedName;

                            // The generated title is written into the document before the probe.
                            // It stays even when the name matches an existing schema and nothing
                            // is registered.
                            try
                            {
                                // Check if this generated name matches an existing schema
                                _generationOptions.Get(generatedName);
                                // Schema exists - don't create a response contract
                            }
                            catch (KeyNotFoundException)
                            {
                                // Title doesn't match any schema - register with generated name
                                _schemaRegistry.NameSchema(generatedName, mediaTypeContent.Schema);
                            }
                        }
                        else
                        {
                            // No name could be generated - register under the media type path
                            // Build the reference path with mediaType
                            var escapedMediaType = mediaType.Replace("/", "~1");
                            // e.g. "application/json" gives
                            // ".../responses/200/content/application~1json/schema".
                            var mediaTypePath = path + "/content/" + escapedMediaType + "/schema";

                            // Register the schema for extraction
                            _schemaRegistry.NameSchema(mediaTypePath, mediaTypeContent.Schema);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exactly one of the four scalar types with no enum, properties or composition. Format and
        /// pattern are ignored, so a date-time string still counts as primitive.
        /// </summary>
        private bool IsPrimitive(OpenApiSchema schema)
        {
            // Skip primitive types without enum values, properties or compositions
            if (!string.IsNullOrEmpty(schema.Type) &&
                (schema.Type == "string" || schema.Type == "number" || schema.Type == "integer" || schema.Type == "boolean") &&
                (schema.Enum == null || schema.Enum.Count == 0) &&
                (schema.Properties == null || schema.Properties.Count == 0) &&
                (schema.AllOf == null || schema.AllOf.Count == 0) &&
                (schema.OneOf == null || schema.OneOf.Count == 0) &&
                (schema.AnyOf == null || schema.AnyOf.Count == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if a schema is a simple array of references or primitives
        /// These should NOT be extracted as response contracts
        /// </summary>
        private bool IsSimpleArray(OpenApiSchema schema)
        {
            // Check if it's an array type
            if (schema.Type == "array" && schema.Items != null)
            {
                // If the items have a $ref, it's a simple array
                if (schema.Items.Reference != null)
                {
                    // An array of $ref items stays inline, while an array of inline objects is
                    // named as a whole.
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
        /// Checks if a schema is a dictionary type that should be kept inline
        /// These should NOT be extracted as response contracts
        /// </summary>
        private bool IsDictionary(OpenApiSchema schema)
        {
            // Check if it has additionalProperties (dictionary/object pattern)
            if (schema.AdditionalProperties != null && (schema.Properties == null || schema.Properties.Count == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Extracts schema name from response path for auto-generation
        /// Path format: #/paths/{escaped-path}/{operation}/responses/{statusCode}
        /// or: #/components/responses/{responseName}
        /// Returns: "{ResourcePath}{Operation}{StatusLabel}" (e.g., "UsersGetSuccessResponse")
        /// or: "{ResponseName}" for component responses (e.g., "BadRequest")
        /// </summary>
        private string GenerateSchemaName(string path)
        {
            // Null or empty path yields no name.
            if (string.IsNullOrEmpty(path))
                return null;

            var segments = path.Split('/');

            // Handle component responses: #/components/responses/{responseName}
            // Use the component name alone as the schema name
            if (segments.Length >= 4 && segments[1] == "components" && segments[2] == "responses")
            {
                // A component response name is used alone without a status label, e.g.
                // "#/components/responses/BadRequest" gives the sanitized "BadRequest".
                var responseName = segments[3];
                return _schemaHelper.ToSafeIdentifier(responseName);
            }

            // Handle operation responses: #/paths/{path}/{operation}/responses/{statusCode}
            // Path format:
            // - [0] = "#"
            // - [1] = "paths"
            // - [2] = "{escaped-path}" (e.g., "~1users~1{userId}")
            // - [3] = "{operation}" (e.g., "get")
            // - [4] = "responses"
            // - [5] = "{statusCode}" (e.g., "200")

            if (segments.Length < 6)
                return null;

            // Extract resource path without path parameters
            var escapedPath = segments[2];
            // e.g. "~1users~1{userId}~1orders" becomes "/users/{userId}/orders", then
            // "/users//orders" with the parameter removed. Empty pieces are then dropped, leaving
            // the segments users and orders.
            var unescapedPath = escapedPath.Replace("~1", "/");
            var withoutParameters = Regex.Replace(unescapedPath, "\\{[^}]+\\}", "");
            var pathSegments = withoutParameters.Split('/').Where(s => !string.IsNullOrEmpty(s)).ToArray();

            // A path made only of parameters leaves no segments and therefore no name.
            if (pathSegments.Length == 0)
                return null;

            // Build path-based prefix
            var pathBased = string.Join("", pathSegments.Select(CapitalizeSegment));

            // Add operation type (GET, POST, etc.)
            var operation = segments.Length > 3 ? _schemaHelper.ToPascalCase(segments[3]) : "";

            // Add status code (200, 201, 204, 400, 404, 409, 500, etc.)
            var statusCode = segments.Length > 5 ? segments[5] : "";
            var statusLabel = GetStatusCodeLabel(statusCode);

            // Combine: pathBased + operation + statusLabel
            var schemaName = pathBased + operation + statusLabel;

            return _schemaHelper.ToSafeIdentifier(schemaName);
        }

        /// <summary>
        /// Gets the label for a status code
        /// 200 -> "SuccessResponse", 201 -> "CreatedResponse", 204 -> "NoContentResponse"
        /// 400 -> "BadRequestResponse", 404 -> "NotFoundResponse", 409 -> "ConflictResponse", 500 -> "ServerErrorResponse"
        /// </summary>
        private string GetStatusCodeLabel(string statusCode)
        {
            // Unlisted codes starting with "2", such as "206" or "2XX", map to SuccessResponse.
            // Everything else, including "default", "1XX" and "3XX", maps to ErrorResponse.
            var label = statusCode switch
            {
                "200" => "SuccessResponse",
                "201" => "CreatedResponse",
                "202" => "AcceptedResponse",
                "204" => "NoContentResponse",
                "400" => "BadRequestResponse",
                "401" => "UnauthorizedResponse",
                "403" => "ForbiddenResponse",
                "404" => "NotFoundResponse",
                "409" => "ConflictResponse",
                "500" => "ServerErrorResponse",
                _ => statusCode.StartsWith("2") ? "SuccessResponse" : "ErrorResponse"
            };
            return label;
        }

        private string CapitalizeSegment(string segment)
        {
            return _schemaHelper.ToPascalCase(segment);
        }
    }
}
