namespace App.OpenApi.Filters {

    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Text.RegularExpressions;
    using Microsoft.OpenApi;
    using Microsoft.OpenApi.Models;
    using App.OpenApi.Models;
    using App.Bootstrap;

    /// <summary>
    /// Extracts parameter and type information from OpenAPI specifications
    /// </summary>
    internal class ParameterFactory : IParameterMapper {

        private readonly ISchemaTypeExtractor _schemaConverter;

        public ParameterFactory(ISchemaTypeExtractor typeInfoExtractor) {
            // A missing schema converter fails here, at construction, rather than on first use.
            _schemaConverter = typeInfoExtractor ?? throw new ArgumentNullException(nameof(typeInfoExtractor));
        }
        
        /// <summary>
        /// Extracts parameter information from an OpenAPI parameter
        /// </summary>
        public HeaderSpec MapParameter(OpenApiParameter parameter, string path, OperationType method, int parameterIndex) {
            // Handle parameters that might have no schema (edge cases)
            OpenApiSchema? schema = parameter.Schema;
            
            // If schema is null, try to get it from content (for complex parameters)
            if (schema is null && parameter.Content != null && parameter.Content.Count > 0) {
                // This is reached only when there is no direct schema and at least one content
                // entry. Only the first media type in dictionary order is used.
                var contentItem = parameter.Content.FirstOrDefault();
                if (contentItem.Value?.Schema != null) {
                    schema = contentItem.Value.Schema;
                }
            }
            
            // If still null, create a synthetic schema for unresolved references
            if (schema is null && parameter.Reference != null) {
                // The string schema is made only when the parameter carries a reference. Its
                // description records ReferenceV3, or Id when ReferenceV3 is absent.
                schema = new OpenApiSchema {
                    Type = "string",
                    Description = $"Synthetic schema for unresolved parameter reference: {parameter.Reference?.ReferenceV3 ?? parameter.Reference?.Id}"
                };
            }
            
            // If schema is still null, throw
            if (schema is null) {
                // This aborts CollectOperations for the whole document, not just this operation.
                throw new InvalidOperationException(
                    $"Parameter '{parameter.Name}' at path '{path}' operation '{method}' has no schema. " +
                    "All parameters must have a schema that defines their type (either directly or via content). " +
                    "This often happens with parameter references that haven't been properly resolved."
                );
            }
            
            // Resolve type information for the parameter schema
            var typeString = $"parameters/{parameterIndex}";
            // The index comes from the caller's running count, so "parameters/3" need not be this
            // parameter's position in its own list.
            var schemaResult = _schemaConverter.ResolveSchema(schema, path, method, typeString);
            
            // Clean parameter name (remove any special characters or spaces)
            var cleanParameterName = CleanParameterName(parameter.Name);
            
            // Create parameter
            var parameterInfo = new HeaderSpec();
            parameterInfo.SetName(cleanParameterName);
            // A null or unlisted location is treated as a query parameter.
            parameterInfo.SetLocation(ConvertHttpParameterLocation(parameter.In));
            parameterInfo.SetIsRequired(parameter.Required);
            parameterInfo.SetSchemaInfo(schemaResult);
            parameterInfo.SetDescription(parameter.Description ?? "");
            parameterInfo.SetSchema(schema); // Set OpenAPI schema for validation purposes
            return parameterInfo;
        }
        
        /// <summary>
        /// Extracts request body parameters
        /// </summary>
        public List<HeaderSpec> MapRequestBody(OpenApiRequestBody requestBody, string path, OperationType method) {
            // In both branches the list holds exactly one "body" entry.
            var result = new List<HeaderSpec>();

            // Resolve type information for the request body
            if (requestBody.Content != null && requestBody.Content.Count > 0) {
                // Try JSON first, then fallback to any other content type
                var contentEntry = requestBody.Content.FirstOrDefault(c => c.Key == "application/json");
                // A missing key gives a default pair with a null Value. Matching is exact, so
                // "application/json; charset=utf-8" does not count as JSON and falls through to
                // the first entry.
                if (contentEntry.Value == null) {
                    // JSON not found, get the first available content type
                    contentEntry = requestBody.Content.First();
                }
            
                var value = contentEntry.Value;
                // Normalize the content type for use in type string (replace / with ~1)
                var normalizedContentType = contentEntry.Key.Replace("/", "~1");
                var typeString = "requestBody/content/" + normalizedContentType;
            
                var schemaResult = _schemaConverter.ResolveSchema(
                    value.Schema,
                    path,
                    method,
                    typeString
                );
            
                // Create parameter
                var parameterInfo = new HeaderSpec();
                // The name is always "body"; clashes with other parameters are resolved later by
                // the name resolver.
                parameterInfo.SetName("body");
                parameterInfo.SetLocation(HttpVerbKind.Body);
                parameterInfo.SetIsRequired(requestBody.Required);
                parameterInfo.SetSchemaInfo(schemaResult);
                parameterInfo.SetDescription(requestBody.Description ?? "");
                parameterInfo.SetSchema(value.Schema); // Set OpenAPI schema for validation purposes
                // Format is set only when content exists; the content-less branch leaves it unset.
                parameterInfo.Format = contentEntry.Key; // Store the original content type (e.g., application/octet-stream)
            
                result.Add(parameterInfo);
            } else {
                // If no content, fall back to the type extractor with a new OpenApiSchema
                var schema = new OpenApiSchema();
                // With no content, an empty schema is resolved under the plain "requestBody" type
                // string.
                var schemaResult = _schemaConverter.ResolveSchema(schema, path, method, "requestBody");

                // Create parameter
                var parameterInfo = new HeaderSpec();
                parameterInfo.SetName("body");
                parameterInfo.SetLocation(HttpVerbKind.Body);
                parameterInfo.SetIsRequired(requestBody.Required);
                parameterInfo.SetSchemaInfo(schemaResult);
                parameterInfo.SetDescription(requestBody.Description ?? "");
                parameterInfo.SetSchema(schema); // Set OpenAPI schema for validation purposes

                result.Add(parameterInfo);
            }
            
            return result;
        }
        
        /// <summary>
        /// Converts OpenAPI parameter location to our enum
        /// </summary>
        private HttpVerbKind ConvertHttpParameterLocation(ParameterLocation? location) {
            return location switch {
                ParameterLocation.Query => HttpVerbKind.Query,
                ParameterLocation.Header => HttpVerbKind.Header,
                ParameterLocation.Path => HttpVerbKind.Path,
                ParameterLocation.Cookie => HttpVerbKind.Cookie,
                _ => HttpVerbKind.Query // Default
            };
        }
        
        /// <summary>
        /// Cleans a parameter name by removing spaces and special characters
        /// </summary>
        private string CleanParameterName(string? parameterName) {
            // Null or empty names are returned unchanged.
            if (string.IsNullOrEmpty(parameterName)) return parameterName;
            
            // Remove newlines, carriage returns, and extra spaces
            var cleaned = parameterName.Replace("\n", " ").Replace("\r", " ");
            // Runs of whitespace collapse to one space, e.g. " user\r\n id " ends as "user id"
            // after brace removal and trimming.
            cleaned = Regex.Replace(cleaned, @"\s+", " ");
            
            // Remove any special characters that might be in parameter names
            cleaned = cleaned.Replace("{", "").Replace("}", "");
            
            // Trim whitespace
            cleaned = cleaned.Trim();
            
            return cleaned;
        }
    }
}
