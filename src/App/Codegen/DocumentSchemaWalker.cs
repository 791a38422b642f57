/*
 * Walks the inline callbacks of an OpenAPI document and, through the schema registry, names each
 * inline schema inside them after its JSON-pointer-style location. Optimize first visits callbacks
 * declared under components, then callbacks declared on path operations. Both feed
 * ProcessCallback, which expands each callback's runtime expressions and operations into
 * ProcessOperation. ProcessOperation names the schemas of parameters, request bodies, response
 * content and response headers. Callbacks and schemas that are references are skipped, so only
 * schemas defined in place get a name. The location string grows by one segment at each level of
 * the walk.
 */
namespace App.Codegen
{
    internal class DocumentSchemaWalker : global::App.Bootstrap.IComponentPruner
    {
        private readonly global::App.Bootstrap.ISchemaRegistry schemaRegistry;
        private readonly global::App.OpenApi.Models.GenerationOptions options;
        public DocumentSchemaWalker(global::App.Bootstrap.ISchemaRegistry schemaRegistry, global::App.OpenApi.Models.GenerationOptions options)
        {
            this.schemaRegistry = schemaRegistry;
            this.options = options;
        }

        public void Optimize(global::Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            // Component callbacks are visited before operation callbacks, so the registry receives
            // names in that order.
            ProcessComponentCallbacks(document);
            ProcessPathCallbacks(document);
        }

        private void ProcessComponentCallbacks(global::Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            if (document.Components?.Callbacks != null)
            {
                foreach (var callbackEntry in document.Components.Callbacks)
                {
                    var callbackName = callbackEntry.Key;
                    var callback = callbackEntry.Value;
                    // A referenced callback is skipped, so only callbacks defined inline under
                    // this name are walked. Example: "onEvent" gives the base path
                    // "#/components/callbacks/onEvent".
                    if (callback.Reference == null)
                    {
                        var callbackPath = $"#/components/callbacks/{callbackName}";
                        ProcessCallback(callback, callbackPath);
                    }
                }
            }
        }

        private void ProcessPathCallbacks(global::Microsoft.OpenApi.Models.OpenApiDocument document)
        {
            if (document.Paths != null)
            {
                foreach (var pathEntry in document.Paths)
                {
                    var path = pathEntry.Key;
                    var pathItem = pathEntry.Value;
                    if (pathItem.Operations != null)
                    {
                        foreach (var operationEntry in pathItem.Operations)
                        {
                            var operationType = operationEntry.Key;
                            var operation = operationEntry.Value;
                            if (operation.Callbacks != null)
                            {
                                foreach (var callbackEntry in operation.Callbacks)
                                {
                                    var callbackName = callbackEntry.Key;
                                    var callback = callbackEntry.Value;
                                    if (callback.Reference == null)
                                    {
                                        // Path keys are made pointer-safe by turning each "/" into
                                        // "~1". Example: path "/pets/{id}", operation type Post
                                        // and callback "onEvent" give
                                        // "#/paths/~1pets~1{id}/post/callbacks/onEvent".
                                        var escapedPath = path.Replace("/", "~1");
                                        // The operation type enum name is lower-cased to match
                                        // OpenAPI's lower-case method keys, so Get becomes "get".
                                        var method = operationType.ToString().ToLower();
                                        var callbackPath = $"#/paths/{escapedPath}/{method}/callbacks/{callbackName}";
                                        ProcessCallback(callback, callbackPath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ProcessCallback(global::Microsoft.OpenApi.Models.OpenApiCallback callback, string basePath)
        {
            if (callback.PathItems != null)
            {
                foreach (var pathEntry in callback.PathItems)
                {
                    var expression = pathEntry.Key;
                    var pathItem = pathEntry.Value;
                    // Each callback key is a runtime expression, and its text is escaped the same
                    // way. For example, "{$request.body#/url}" becomes the segment
                    // "{$request.body#~1url}".
                    var escapedExpression = expression.ToString().Replace("/", "~1");
                    var pathItemPath = $"{basePath}/{escapedExpression}";
                    if (pathItem.Operations != null)
                    {
                        foreach (var operationEntry in pathItem.Operations)
                        {
                            var operationType = operationEntry.Key;
                            var operation = operationEntry.Value;
                            var method = operationType.ToString().ToLower();
                            var operationPath = $"{pathItemPath}/{method}";
                            ProcessOperation(operation, operationPath);
                        }
                    }
                }
            }
        }

        private void ProcessOperation(global::Microsoft.OpenApi.Models.OpenApiOperation operation, string basePath)
        {
            if (operation.Parameters != null)
            {
                // Parameters are addressed by their position in the list, so the first inline
                // parameter schema of a get operation ends in "/get/parameters/0/schema".
                // Reordering the parameters therefore changes the names.
                for (int index = 0; index < operation.Parameters.Count; index++)
                {
                    var parameter = operation.Parameters[index];
                    if (parameter.Schema != null && parameter.Schema.Reference == null)
                    {
                        var parameterPath = $"{basePath}/parameters/{index}/schema";
                        schemaRegistry.NameSchema(parameterPath, parameter.Schema);
                    }
                }
            }

            if (operation.RequestBody?.Content != null)
            {
                foreach (var contentEntry in operation.RequestBody.Content)
                {
                    var mediaTypeName = contentEntry.Key;
                    var mediaType = contentEntry.Value;
                    // Media type names contain a slash, so "application/json" becomes
                    // "application~1json" within the name.
                    if (mediaType.Schema != null && mediaType.Schema.Reference == null)
                    {
                        var escapedMediaType = mediaTypeName.Replace("/", "~1");
                        var bodyPath = $"{basePath}/requestBody/content/{escapedMediaType}/schema";
                        schemaRegistry.NameSchema(bodyPath, mediaType.Schema);
                    }
                }
            }

            if (operation.Responses != null)
            {
                foreach (var responseEntry in operation.Responses)
                {
                    // Status code keys such as "200" or "default" are used without escaping, and
                    // so are the header names below.
                    var statusCode = responseEntry.Key;
                    var response = responseEntry.Value;
                    if (response.Content != null)
                    {
                        foreach (var contentEntry in response.Content)
                        {
                            var mediaTypeName = contentEntry.Key;
                            var mediaType = contentEntry.Value;
                            if (mediaType.Schema != null && mediaType.Schema.Reference == null)
                            {
                                var escapedMediaType = mediaTypeName.Replace("/", "~1");
                                var responsePath = $"{basePath}/responses/{statusCode}/content/{escapedMediaType}/schema";
                                schemaRegistry.NameSchema(responsePath, mediaType.Schema);
                            }
                        }
                    }

                    if (response.Headers != null)
                    {
                        foreach (var headerEntry in response.Headers)
                        {
                            var headerName = headerEntry.Key;
                            var header = headerEntry.Value;
                            if (header.Schema != null && header.Schema.Reference == null)
                            {
                                var headerPath = $"{basePath}/responses/{statusCode}/headers/{headerName}/schema";
                                schemaRegistry.NameSchema(headerPath, header.Schema);
                            }
                        }
                    }
                }
            }
        }
    }
}
