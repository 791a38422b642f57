/*
 * Gives names to header schemas declared inline in the encoding sections of request bodies. Clean
 * walks each operation's request body, keeps only multipart and form-urlencoded media types that
 * have an encoding map, and passes every inline header schema to the registry's NameSchema. The
 * key passed with each schema is a JSON-pointer-style path to that header.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class RequestBodySchemaVisitor : ISecurityMerger
{
    /// <summary>
    /// Receives each encoding header schema together with its pointer key.
    /// </summary>
    readonly ISchemaRegistry _visitor;
    readonly GenerationOptions _schemaRegistry;

    public RequestBodySchemaVisitor(ISchemaRegistry visitor, GenerationOptions schemaRegistry)
    {
        _visitor = visitor;
        _schemaRegistry = schemaRegistry;
    }

    /// <summary>
    /// Only operation-level request bodies are visited. A request body that is a reference is
    /// skipped.
    /// </summary>
    public void Clean(OpenApiDocument doc)
    {
        RegisterRequestBodies(doc);
    }

    void RegisterRequestBodies(OpenApiDocument doc)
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
                        // Process operation-level request body
                        if (operation.RequestBody?.Content != null && operation.RequestBody.Reference == null)
                        {
                            // Slashes in the path are escaped as "~1" so the key stays a single
                            // pointer segment, and the operation enum is lowercased, for example
                            // Post becomes "post".
                            var escapedPathName = pathName.Replace("/", "~1");
                            var httpMethodLower = httpMethod.ToString().ToLower();
                            var requestBodyKey = $"#/paths/{escapedPathName}/{httpMethodLower}/requestBody";

                            ProcessRequestBody(operation.RequestBody, requestBodyKey);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Media types that are not form types, or that have no encoding map, add nothing.
    /// </summary>
    void ProcessRequestBody(OpenApiRequestBody requestBody, string baseKey)
    {
        foreach (var contentEntry in requestBody.Content)
        {
            var mediaType = contentEntry.Key;
            var mediaTypeValue = contentEntry.Value;
            // Check if this is a multipart media type
            if (IsMultipartMediaType(mediaType) && mediaTypeValue.Encoding != null)
            {
                // The media type's slash is escaped in the same way as the path's.
                var escapedMediaType = mediaType.Replace("/", "~1");
                var mediaTypeKey = $"{baseKey}/content/{escapedMediaType}";

                // Find headers in the encoding definitions
                foreach (var encodingEntry in mediaTypeValue.Encoding)
                {
                    var propertyName = encodingEntry.Key;
                    var encoding = encodingEntry.Value;
                    // For example, "/upload", POST, multipart/form-data, property "file" and
                    // header X-Id end up as
                    // "#/paths/~1upload/post/requestBody/content/multipart~1form-data/encoding/file/headers/X-Id/schema"
                    // once ProcessEncodingHeaders appends the header part.
                    var encodingKey = $"{mediaTypeKey}/encoding/{propertyName}";
                    ProcessEncodingHeaders(encoding, encodingKey);
                }
            }
        }
    }

    void ProcessEncodingHeaders(OpenApiEncoding encoding, string encodingKey)
    {
        if (encoding.Headers != null)
        {
            foreach (var headerEntry in encoding.Headers)
            {
                var headerName = headerEntry.Key;
                var header = headerEntry.Value;
                // A header that is a reference, or that has no schema, is skipped.
                if (header.Reference == null && header.Schema != null)
                {
                    var headerKey = $"{encodingKey}/headers/{headerName}/schema";
                    _visitor.NameSchema(headerKey, header.Schema);
                }
            }
        }
    }

    /// <summary>
    /// Both comparisons ignore case, so "Multipart/Mixed" counts. The form-urlencoded test requires
    /// an exact match, so a value carrying parameters such as "; charset=utf-8" does not count.
    /// </summary>
    static bool IsMultipartMediaType(string mediaType)
    {
        return mediaType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) ||
               mediaType.Equals("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase);
    }
}
