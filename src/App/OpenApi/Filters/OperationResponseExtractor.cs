/*
 * Picks the return type for one OpenAPI operation from its 2xx responses and reports whether that
 * result may be absent. ResolveOperation chooses one success response. It passes an inline content
 * schema to the injected schema extractor through ProcessResponseType, or looks up a bare response
 * reference in the GenerationOptions registry. When that lookup fails, it builds a synthetic
 * SchemaDefinition, writes it into the registry's entries under the reference id, and returns it.
 * ProcessResolvedSchema then walks the resolved schemas and sets AlreadyProcessed flags on those
 * shared definitions, so each one is walked once even across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.OpenApi.Models;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Internal implementation of operation response processing
    /// </summary>
    internal class OperationResponseExtractor : IResponseExtractor
    {
        /// <summary>
        /// Registry used in two ways: Get looks up by reference id and, as the catch blocks show,
        /// throws KeyNotFoundException on a miss; Entries() exposes the map that synthetic schemas
        /// are written into.
        /// </summary>
        private readonly GenerationOptions _typeRegistry;
        private readonly ISchemaTypeExtractor _typeInfoExtractor;

        public OperationResponseExtractor(
            GenerationOptions typeRegistry,
            ISchemaTypeExtractor typeInfoExtractor)
        {
            // Both dependencies are required, and a null argument fails here at construction
            // rather than later inside ResolveOperation.
            _typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            _typeInfoExtractor = typeInfoExtractor ?? throw new ArgumentNullException(nameof(typeInfoExtractor));
        }

        /// <summary>
        /// Always returns a result with TypeInfo set. It is IsVoid when there are no responses, no
        /// 2xx keys, or a chosen response with neither content nor a usable reference. sourceSchema
        /// and operationType are only forwarded to the schema extractor.
        /// </summary>
        public ResponseResult ResolveOperation(OpenApiOperation operation, string sourceSchema, OperationType operationType)
        {
            var responseInfo = new ResponseResult();

            // Process success responses (2xx)
            if (operation.Responses != null && operation.Responses.Any())
            {
                // Matches any key beginning with "2", so "200", "204" and a range key like "2XX"
                // are kept, while "default" and 4xx/5xx are dropped.
                var responses = operation.Responses
                    .Where(r => r.Key.StartsWith("2"))
                    .ToList();

                // A response is optional when both a no-content (e.g. 204) and a content response exist
                var hasNoContentResponse = responses.Any(r => r.Key == "204" ||
                                                              (r.Value?.Content == null || !r.Value.Content.Any()));
                // Despite its name, hasNoContentResponse is also true for any 2xx response lacking
                // content, not just "204". So 200 with content plus 204 makes IsOptional true, and
                // a lone 200 with content makes it false.
                var hasContentResponse = responses.Any(r => r.Value?.Content != null && r.Value.Content.Any());
                // Both operands are already computed booleans, so the non-short-circuit & gives
                // the same result as &&.
                responseInfo.IsOptional = hasNoContentResponse & hasContentResponse;

                // Prefer the first successful response that has content
                var successResponse = responses
                    .OrderByDescending(r => r.Value?.Content?.Any() ?? false)
                    .ThenBy(r => r.Key)
                    .FirstOrDefault();

                // The ordering puts responses with content first, then sorts by key, so a 201 with
                // content wins over a 200 without. If no 2xx keys exist, FirstOrDefault yields a
                // default pair whose Value is null, which falls through to the void branch below.
                if (successResponse.Value?.Content != null && successResponse.Value.Content.Any())
                {
                    // Only the first media type in the content map is used; any further content
                    // types on the same response are ignored.
                    var content = successResponse.Value.Content.First();

                    // Fix escaped path characters in content type
                    var escapedContentType = content.Key.Replace("/", "~1");
                    // The "/" to "~1" replacement is JSON Pointer escaping, so "application/json"
                    // becomes "application~1json". That keeps the media type a single path segment
                    // in the jsonPath handed to the extractor, e.g.
                    // "responses/200/content/application~1json".
                    var responseKey = successResponse.Key;

                    // Process the response type with content path context
                    responseInfo.TypeInfo = ProcessResponseType(
                        content.Value.Schema,
                        sourceSchema,
                        operationType,
                        $"responses/{responseKey}/content/{escapedContentType}");
                }
                else if (successResponse.Value?.Reference != null)
                {
                    // Handle direct schema reference
                    var refId = successResponse.Value.Reference.ReferenceV3 ??
                              successResponse.Value.Reference.Id;

                    // Check for content first - this takes priority over direct schema reference
                    if (successResponse.Value.Content != null && successResponse.Value.Content.Any())
                    {
                        var content = successResponse.Value.Content.First();
                        var escapedContentType = content.Key.Replace("/", "~1");
                        var responseKey = successResponse.Key;

                        // Important: Use content schema reference, not the response reference
                        if (refId?.Contains("Paging") == true || refId?.Contains("SavedTrack") == true)
                        {
                            Console.WriteLine($"[DEBUG] Response reference: {refId}");
                            Console.WriteLine($"[DEBUG] Schema reference in content: {content.Value.Schema?.Reference?.ReferenceV3 ?? "null (inline schema)"}");
                        }

                        // The content schema often contains array or oneOf definitions
                        if (content.Value.Schema?.Reference != null)
                        {
                            responseInfo.TypeInfo = ProcessResponseType(
                                content.Value.Schema,
                                sourceSchema,
                                operationType,
                                $"responses/{responseKey}/content/{escapedContentType}");
                        }
                        else
                        {
                            responseInfo.TypeInfo = ProcessResponseType(
                                content.Value.Schema,
                                sourceSchema,
                                operationType,
                                $"responses/{responseKey}/content/{escapedContentType}");
                        }
                    }
                    else if (!string.IsNullOrEmpty(refId))
                    {
                        // Reached when the response has no content but carries a reference id,
                        // taken from ReferenceV3 or else Id. The lookup either returns a
                        // registered schema or throws, which drives the synthesis below.
                        try
                        {
                            // Resolve direct referenced schema
                            var resolvedSchema = _typeRegistry.Get(refId);
                            // The response type name comes from the registered schema's SchemaRef,
                            // not from the reference id.
                            responseInfo.TypeInfo = new ResponseEntry
                            {
                                Schema = resolvedSchema,
                                Type = resolvedSchema.SchemaRef,
                                IsVoid = false
                            };

                            // Process any nested schemas
                            ProcessResolvedSchema(resolvedSchema);
                        }
                        catch (KeyNotFoundException)
                        {
                            // Reference not found - synthesize a collection wrapper type if this is a collection response
                            var typeName = IdentifierNaming.ToTypeName(refId);

                            // For collection responses, create a wrapper schema
                            if (typeName.EndsWith("CollectionResponse"))
                            {
                                // Extract the item type name by removing the CollectionResponse suffix
                                var itemTypeName = typeName.Substring(0, typeName.Length - "CollectionResponse".Length);

                                // Try to find the item schema
                                SchemaDefinition itemSchema = null;
                                // Builds the item lookup key from the stripped name. For example,
                                // if ToTypeName returns "UserCollectionResponse", itemTypeName is
                                // "User" and this key is "#/components/schemas/User".
                                var itemRefId = $"#/components/schemas/{itemTypeName}";
                                try
                                {
                                    // A miss leaves itemSchema null, so the "value" property below
                                    // carries only the item type name and a null ItemRef.
                                    itemSchema = _typeRegistry.Get(itemRefId);
                                }
                                catch (KeyNotFoundException)
                                {
                                    // Item schema not found - will handle during generation
                                }

                                // Create a synthetic schema for the collection wrapper
                                var syntheticSchema = new SchemaDefinition
                                {
                                    SchemaRef = typeName,
                                    OriginalRef = refId
                                };
                                // The wrapper is modelled as an object with one array property
                                // "value" and a base reference to the pagination response schema.
                                syntheticSchema.SetKind(SchemaKind.Object);

                                var objectSchema = new ObjectSchema
                                {
                                    BaseReferences = new List<string> { "#/components/schemas/BaseCollectionPaginationCountResponse" },
                                    Properties = new Dictionary<string, PropertyDefinition>
                                    {
                                        ["value"] = new PropertyDefinition
                                        {
                                            IsArray = true,
                                            ArrayItemTypeName = itemTypeName,
                                            ItemRef = itemSchema,
                                            Type = itemTypeName + "[]"
                                        }
                                    }
                                };
                                // The object layout is attached after SetKind(Object);
                                // GetObjectType later reads it back when ProcessResolvedSchema
                                // walks properties.
                                syntheticSchema.SetObjectType(objectSchema);

                                // Register the synthetic schema in the type registry so it can be generated
                                var registry = _typeRegistry.Entries();
                                // The indexer adds or overwrites the entry under the original
                                // refId, so a later Get(refId) for the same reference returns this
                                // wrapper instead of throwing. This branch does not call
                                // ProcessResolvedSchema, so the wrapper's AlreadyProcessed flag is
                                // left as it was.
                                registry[refId] = syntheticSchema;

                                // Return this synthetic schema as the response type
                                responseInfo.TypeInfo = new ResponseEntry
                                {
                                    Schema = syntheticSchema,
                                    Type = typeName,
                                    IsVoid = false
                                };

                                // Schema registered - ready for TypeScript generation phase
                            }
                            else
                            {
                                // Regular schema reference - create a type registration for non-collection schemas
                                var syntheticSchema = new SchemaDefinition
                                {
                                    SchemaRef = typeName,
                                    OriginalRef = refId
                                };
                                // Marked as Reference kind, but no reference target is attached
                                // here. The walk below therefore recurses only if GetReference()
                                // yields a target; otherwise it just sets the flag.
                                syntheticSchema.SetKind(SchemaKind.Reference);

                                // Register the schema
                                var registry = _typeRegistry.Entries();
                                // Registered under the same refId as the collection case, so
                                // repeated operations pointing at this reference find it through
                                // Get on later calls.
                                registry[refId] = syntheticSchema;

                                // Add to response type
                                responseInfo.TypeInfo = new ResponseEntry
                                {
                                    Schema = syntheticSchema,
                                    Type = typeName,
                                    IsVoid = false
                                };

                                // Process nested schemas
                                ProcessResolvedSchema(syntheticSchema);
                            }
                        }
                    }
                    else
                    {
                        // Fallback to void
                        responseInfo.TypeInfo = new ResponseEntry { IsVoid = true };
                    }
                }
                else
                {
                    // Handle empty responses case
                    responseInfo.TypeInfo = new ResponseEntry { IsVoid = true };
                }
            }
            else
            {
                // Default for no content
                responseInfo.TypeInfo = new ResponseEntry { IsVoid = true };
            }

            // All branches above assign TypeInfo before reaching here, and IsOptional stays at its
            // default unless 2xx responses were present.
            return responseInfo;
        }

        /// <summary>
        /// Thin delegation kept so both content branches share one call site; the extractor decides
        /// the ResponseEntry, including IsVoid, from the schema and jsonPath.
        /// </summary>
        private ResponseEntry ProcessResponseType(OpenApiSchema schema, string sourceSchema, OperationType operationType, string jsonPath)
        {
            return _typeInfoExtractor.ResolveSchema(schema, sourceSchema, operationType, jsonPath);
        }

        /// <summary>
        /// Recursively process a schema and all nested schemas it references
        /// </summary>
        private void ProcessResolvedSchema(SchemaDefinition schema)
        {
            // Null schemas and schemas already visited are skipped. The flag is set before
            // recursing, so a cycle such as A's property referencing A ends at the second visit
            // instead of recursing without end.
            if (schema == null || schema.AlreadyProcessed)
                return;

            // Mark as processed to avoid cycles
            schema.AlreadyProcessed = true;

            // Process based on schema kind
            switch (schema.GetKind())
            {
                // For objects, each property's item schema and additional-properties schema are
                // walked. Properties with neither reference are left alone, as are properties that
                // are plain scalar types.
                case SchemaKind.Object:
                    // Process properties
                    if (schema.GetObjectType()?.Properties != null)
                    {
                        foreach (var prop in schema.GetObjectType().Properties.Values)
                        {
                            if (prop.ItemRef != null)
                                ProcessResolvedSchema(prop.ItemRef);

                            if (prop.AdditionalPropertiesRef != null)
                                ProcessResolvedSchema(prop.AdditionalPropertiesRef);
                        }
                    }
                    break;

                // Arrays recurse only into their single item schema.
                case SchemaKind.Array:
                    // Process array items
                    if (schema.GetArrayType()?.ItemSchema != null)
                    {
                        ProcessResolvedSchema(schema.GetArrayType().ItemSchema);
                    }
                    break;

                // References recurse into their target when one is set. Any kind not listed in
                // this switch is marked processed but not descended into.
                case SchemaKind.Reference:
                    // Process the referenced schema
                    if (schema.GetReference()?.TargetSchema != null)
                    {
                        ProcessResolvedSchema(schema.GetReference().TargetSchema);
                    }
                    break;
            }
        }
    }
}
