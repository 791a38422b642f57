/*
 * Walks each path and each verb under it in an OpenApiDocument. For every operation that has an
 * OperationId, it registers one Operation model in the supplied registry, keyed by that id.
 * Nothing is returned: the registry is the only output, and it is filled as the loop goes.
 */
using System;
using System.Linq;
using Microsoft.OpenApi.Models;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen;

internal class OperationExtractor : IOperationExtractorBase
{
    public void ExtractOperations(OpenApiDocument openApiDocument, IOperationRegistry registry)
    {
        // A null document or null Paths makes this a no-op instead of an exception.
        if (openApiDocument?.Paths == null) return;

        foreach (var pathItem in openApiDocument.Paths)
        {
            var path = pathItem.Key;
            
            foreach (var operation in pathItem.Value.Operations)
            {
                // The verb is converted before the OperationId check, so an unsupported verb
                // throws even on an operation that would have been skipped.
                var httpMethod = ConvertOperationType(operation.Key);
                var openApiOperation = operation.Value;

                // Operations with a null or empty OperationId are skipped, because the id is the
                // registry key.
                if (string.IsNullOrEmpty(openApiOperation.OperationId)) continue;

                // A null summary, description or tag list becomes an empty string. Only the first
                // tag's name is kept, so an operation tagged Pets then Store gets Tag "Pets". The
                // source operation object is attached as well.
                var apiMethod = new Operation
                {
                    OperationId = openApiOperation.OperationId,
                    HttpVerb = httpMethod,
                    Path = path,
                    Summary = openApiOperation.Summary ?? "",
                    Description = openApiOperation.Description ?? "",
                    Deprecated = openApiOperation.Deprecated,
                    Tag = openApiOperation.Tags?.FirstOrDefault()?.Name ?? "",
                    OpenApiOperation = openApiOperation
                };

                registry.AddMethod(openApiOperation.OperationId, apiMethod);
            }
        }
    }

    /// <summary>
    /// Maps the eight listed OperationType values one to one onto HttpMethod. Any other value
    /// throws ArgumentOutOfRangeException, which ends ExtractOperations partway, with some
    /// operations possibly already registered.
    /// </summary>
    private HttpMethod ConvertOperationType(OperationType operationType)
    {
        return operationType switch
        {
            OperationType.Get => HttpMethod.Get,
            OperationType.Post => HttpMethod.Post,
            OperationType.Put => HttpMethod.Put,
            OperationType.Delete => HttpMethod.Delete,
            OperationType.Patch => HttpMethod.Patch,
            OperationType.Head => HttpMethod.Head,
            OperationType.Options => HttpMethod.Options,
            OperationType.Trace => HttpMethod.Trace,
            _ => throw new ArgumentOutOfRangeException(nameof(operationType), operationType, "Unsupported HTTP method")
        };
    }
}
