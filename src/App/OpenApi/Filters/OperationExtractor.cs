/*
 * Turns every path and HTTP operation of a parsed OpenAPI document into an OperationItem, in path
 * order and then operation order. For each operation it picks a command name and copies the first
 * tag, the summary and the description onto the item. It then gathers parameters through the
 * injected parameter mapper: path-level ones first, then operation-level ones, each of which
 * replaces an earlier entry with the same name and location, and the request body last. The
 * response extractor's result is attached, and the schema sorter runs over the finished parameter
 * list so that clashing names can be told apart.
 */
namespace App.OpenApi.Filters {

    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Microsoft.OpenApi;
    using Microsoft.OpenApi.Models;
    using App.OpenApi.Models;
    using App.Bootstrap;

    /// <summary>
    /// Extracts method and parameter information from OpenAPI specifications
    /// </summary>
    internal class OperationExtractor : IOperationCollector {
        private readonly GenerationOptions _generationOptions;
        private readonly IResponseExtractor _responseExtractor;
        private readonly IParameterMapper _typeInfoExtractor;
        private readonly ISchemaSorter _docEnhancer;

        public OperationExtractor(GenerationOptions generationOptions, IResponseExtractor responseExtractor, IParameterMapper typeInfoExtractor, ISchemaSorter docEnhancer) {
            _generationOptions = generationOptions;
            _responseExtractor = responseExtractor;
            _typeInfoExtractor = typeInfoExtractor;
            _docEnhancer = docEnhancer;
        }
        
        /// <summary>
        /// Extracts method information from an OpenAPI document
        /// </summary>
        public List<OperationItem> CollectOperations(OpenApiDocument document) {
            // A null document, or a document without paths, yields an empty list rather than an
            // exception.
            if (document?.Paths == null) return new List<OperationItem>();
            
            var methods = new List<OperationItem>();
            
            foreach (var path in document.Paths) {
                var pathValue = path.Key;
                var pathItem = path.Value;
                
                foreach (var operation in pathItem.Operations) {
                    var httpMethod = ConvertHttpMethod(operation.Key);
                    var op = operation.Value;

                    // Generate command name if operationId is null or empty
                    string commandName = op.OperationId;
                    // Fallback name, traced for Get on "/users/{id}": "{" becomes "_" and "}" is
                    // dropped, giving "/users/_id"; slashes become "_", giving "_users__id";
                    // trimming underscores leaves "users__id"; so the name is "get_users__id".
                    if (string.IsNullOrEmpty(commandName)) {
                        // Generate a name from path and HTTP method
                        var pathPart = pathValue.Replace("{", "_").Replace("}", "").Replace("/", "_").Trim('_');
                        commandName = operation.Key.ToString().ToLowerInvariant() + "_" + pathPart;
                    }

                    var methodInfo = new OperationItem {
                        OperationId = commandName // Using operationId as command name
                    };
                    methodInfo.SetMethodKind(httpMethod);
                    methodInfo.Path = pathValue;
                    methodInfo.ServiceTag = op.Tags?.FirstOrDefault()?.Name ?? "";
                    methodInfo.SetDisplayName(op.Summary ?? "");
                    methodInfo.SetGroupName(op.Description ?? "");
                    methodInfo.SetOperation(op); // Attach the OpenApiOperation for metadata

                    // The index keeps counting across path-level and operation-level parameters,
                    // including ones that replace an earlier entry, and is passed to the mapper as
                    // the parameter's position.
                    var paramIndex = 0;
                    // Records the OpenAPI location of each mapped parameter, keyed by the mapped
                    // object, because the precedence check below compares locations in the OpenAPI
                    // form.
                    var paramLocations = new Dictionary<object, ParameterLocation?>();

                    // Extract path-level parameters first (if any)
                    if (pathItem.Parameters != null) {
                        foreach (var param in pathItem.Parameters) {
                            var methodParam = _typeInfoExtractor.MapParameter(param, pathValue, operation.Key, paramIndex++);
                            methodInfo.GetParameterList().Add(methodParam);
                            paramLocations[methodParam] = param.In;
                        }
                    }

                    // Extract operation-level parameters (these take precedence over path-level parameters)
                    if (op.Parameters != null) {
                        for (int i = 0; i < op.Parameters.Count; i++) {
                            var param = op.Parameters[i];
                            // Check if we already have a parameter with the same name and location
                            var existingParam = methodInfo.GetParameterList().FirstOrDefault(p => p.GetName() == param.Name && paramLocations.TryGetValue(p, out var existingIn) && existingIn == param.In);
                            // A match needs the mapped name to equal the raw OpenAPI name and the
                            // recorded location to equal this parameter's location. The earlier
                            // entry is removed and the new one is appended at the end, not put in
                            // its place.
                            if (existingParam != null) {
                                // Replace the existing parameter with the new one
                                methodInfo.GetParameterList().Remove(existingParam);
                            }
                            var methodParam = _typeInfoExtractor.MapParameter(param, pathValue, operation.Key, paramIndex++);
                            methodInfo.GetParameterList().Add(methodParam);
                            paramLocations[methodParam] = param.In;
                        }
                    }

                    // Extract request body parameter
                    if (op.RequestBody != null) {
                        var bodyParam = _typeInfoExtractor.MapRequestBody(op.RequestBody, pathValue, operation.Key);
                        // The body entries go after all other parameters, so they also take part
                        // in the name clash pass that follows.
                        methodInfo.GetParameterList().AddRange(bodyParam);
                    }

                    methodInfo.SetRequestBody(_responseExtractor.ResolveOperation(op, pathValue, operation.Key));

                    // Give parameters with duplicate names distinct names
                    _docEnhancer.Sort(methodInfo.GetParameterList());

                    // The item is added only after Sort has run over its full parameter list, body
                    // included.
                    methods.Add(methodInfo);
                }
            }

            return methods;
        }
        
        private HttpMethod ConvertHttpMethod(OperationType operationType) {
            // Operation types outside the eight listed map to Get.
            return operationType switch {
                OperationType.Get => HttpMethod.Get,
                OperationType.Put => HttpMethod.Put,
                OperationType.Post => HttpMethod.Post,
                OperationType.Delete => HttpMethod.Delete,
                OperationType.Options => HttpMethod.Options,
                OperationType.Head => HttpMethod.Head,
                OperationType.Patch => HttpMethod.Patch,
                OperationType.Trace => HttpMethod.Trace,
                _ => HttpMethod.Get
            };
        }
    }
}
