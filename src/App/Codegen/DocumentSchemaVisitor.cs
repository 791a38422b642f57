/*
 * Finds header schemas written inline in an OpenAPI document and passes each one to the registry's
 * NameSchema under a JSON-pointer-style key that records where it sits. Visit walks the component
 * headers first and then the response headers of every operation on every path. Headers and
 * responses that are references are skipped, so only inline schemas are named here.
 */
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class DocumentSchemaVisitor : IResponseCleaner
{
    /// <summary>
    /// Receives every collected header schema. The key passed with each schema is the only record
    /// of where it came from.
    /// </summary>
    readonly ISchemaRegistry _visitor;
    readonly GenerationOptions _schemaRegistry;

    public DocumentSchemaVisitor(ISchemaRegistry visitor, GenerationOptions schemaRegistry)
    {
        _visitor = visitor;
        _schemaRegistry = schemaRegistry;
    }

    public void Visit(OpenApiDocument doc)
    {
        AddHeaderSchemaComponents(doc);
        AddOperationSchemaComponents(doc);
    }

    void AddHeaderSchemaComponents(OpenApiDocument doc)
    {
        if (doc.Components?.Headers != null)
        {
            foreach (var headerEntry in doc.Components.Headers)
            {
                var headerName = headerEntry.Key;
                var header = headerEntry.Value;
                // Only an inline header that actually has a schema is named.
                if (header is { Reference: null, Schema: not null })
                {
                    // For example, a component header named RateLimit gets
                    // "#/components/headers/RateLimit/schema".
                    var headerKey = $"#/components/headers/{headerName}/schema";
                    _visitor.NameSchema(headerKey, header.Schema);
                }
            }
        }
    }

    void AddOperationSchemaComponents(OpenApiDocument doc)
    {
        if (doc.Paths is not null)
        {
            foreach (var pathEntry in doc.Paths)
            {
                var pathName = pathEntry.Key;
                var pathItem = pathEntry.Value;
                if (pathItem.Operations != null)
                {
                    foreach (var operationEntry in pathItem.Operations)
                    {
                        var httpMethod = operationEntry.Key;
                        var operation = operationEntry.Value;
                        // Walk through all response headers in operations
                        if (operation.Responses != null)
                        {
                            foreach (var responseEntry in operation.Responses)
                            {
                                var statusCode = responseEntry.Key;
                                var response = responseEntry.Value;
                                // A response that is a reference, or that has no headers, adds
                                // nothing.
                                if (response is { Reference: null, Headers: not null })
                                {
                                    foreach (var headerEntry in response.Headers)
                                    {
                                        var headerName = headerEntry.Key;
                                        var header = headerEntry.Value;
                                        if (header is { Reference: null, Schema: not null })
                                        {
                                            // Each slash in the path becomes "~1" so the whole
                                            // path stays one pointer segment. For "/pets/{id}",
                                            // GET, status 200 and header X-Rate the key is
                                            // "#/paths/~1pets~1{id}/get/responses/200/headers/X-Rate/schema".
                                            var escapedPathName = pathName.Replace("/", "~1");
                                            // The operation enum's name is lowercased, so Get
                                            // becomes "get".
                                            var httpMethodLower = httpMethod.ToString().ToLower();
                                            var responseHeaderKey = $"#/paths/{escapedPathName}/{httpMethodLower}/responses/{statusCode}/headers/{headerName}/schema";
                                            _visitor.NameSchema(responseHeaderKey, header.Schema);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
