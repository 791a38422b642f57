using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.OpenApi.Models;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Works out the type name, resolved type and array shape for one OpenAPI schema. It may
    /// register synthetic and array types in the registry as a side effect, so calling it twice for
    /// the same location can add entries.
    /// </summary>
    internal class SchemaTypeExtractor : ISchemaTypeExtractor
    {
        private readonly GenerationOptions _typeRegistry;
        private readonly IDocumentHydrator _typeHydration;

        public SchemaTypeExtractor(
            GenerationOptions typeRegistry,
            IDocumentHydrator typeHydration)
        {
            _typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
            _typeHydration = typeHydration ?? throw new ArgumentNullException(nameof(typeHydration));
        }

        /// <summary>
        /// A null schema yields an entry flagged empty, not an exception. currentSchemaPath must be
        /// non-null because its prefixes pick the branch. Example:
        /// "responses/200/content/application~1json" takes the response shortcut for arrays of
        /// references.
        /// </summary>
        public ResponseEntry ResolveSchema(OpenApiSchema? schema, string path, OperationType operationType, string currentSchemaPath)
        {
            if (schema == null)
            {
                var emptyEntry = new ResponseEntry();
                emptyEntry.SetIsReadOnly(true);
                return emptyEntry;
            }

            // Debug logging
            if (System.Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
            {
                Console.WriteLine($"[ResolveSchema] Schema.Type: {schema.Type}, Title: {schema.Title ?? "null"}, HasRef: {schema.Reference != null}");
            }

            ResponseEntry typeInfo = new ResponseEntry();
            typeInfo.SetSchemaDefinition(schema);
            typeInfo.SetComment(schema.Description ?? "");
            typeInfo.SetIsNullable(schema.Nullable);

            // Handle inline object responses in responses/ and requestBody/ namespaces
            if (currentSchemaPath.StartsWith("responses/") || currentSchemaPath.Contains("/responses/") ||
                currentSchemaPath.StartsWith("requestBody/") || currentSchemaPath.Contains("/requestBody/"))
            {
                // Check if this is an array of referenced schemas
                if (schema.Type == "array" && schema.Items?.Reference != null)
                {
                    typeInfo.SetIsDeprecated(true);
                    // An array of a referenced schema takes its type name from the item, so a
                    // response of Pet[] is named "Pet" with IsArray set. It returns before the
                    // generic array handling further down.
                    var refTypeId = schema.Items.Reference.ReferenceV3;

                    // Try to resolve the referenced schema
                    try
                    {
                        var refSchema = _typeRegistry.Get(refTypeId);
                        typeInfo.SetSchemaType(refSchema);
                        typeInfo.SetName(refSchema.Name);
                        typeInfo.ArrayItemTypeName = refSchema.Name;
                        typeInfo.ArrayItemType = refSchema;
                        ExpandComposedSchemaInto(refSchema);
                        return typeInfo;  // Return early with the array type info
                    }
                    catch (KeyNotFoundException)
                    {
                        // If reference can't be resolved, use the reference name directly
                        var schemaName = refTypeId.StartsWith("#/components/schemas/")
                            ? refTypeId.Substring("#/components/schemas/".Length)
                            : refTypeId;
                        typeInfo.SetName(schemaName);
                        typeInfo.ArrayItemTypeName = schemaName;
                        return typeInfo;
                    }
                }
            }

            // Prefer referenced schema if present
            // Try to resolve the reference
            SchemaDefinition? resolvedSchema = null;
            if (schema.Reference != null)
            {
                // A missing reference is swallowed here, so resolution moves on to the title, type
                // and synthetic branches below.
                try
                {
                    var refId = schema.Reference.ReferenceV3;
                    resolvedSchema = _typeRegistry.Get(refId);
                    if (resolvedSchema != null)
                    {
                        ExpandComposedSchemaInto(resolvedSchema);
                    }
                }
                catch (KeyNotFoundException)
                {
                    // Reference not found in registry - will fall through to handle as primitive/inline
                }
            }

            // Check if this is a complex nested inline schema that needs to be resolved to a shared type
            // This handles cases like arrays of arrays, or objects with additionalProperties
            if (resolvedSchema == null && schema.Reference == null && IsComplexNestedInlineSchema(schema))
            {
                if (System.Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
                {
                    Console.WriteLine($"[TypeInfoFromSchemaExtractor] Complex nested inline schema detected, using CreateTypeInfo");
                }

                // Create/resolve a shared type through the hydrator
                resolvedSchema = _typeHydration.CreateTypeInfo(schema);
                if (System.Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1" && resolvedSchema != null)
                {
                    Console.WriteLine($"[TypeInfoFromSchemaExtractor] Resolved to: {resolvedSchema.Name} (Kind: {resolvedSchema.Kind})");
                }
            }

            if (resolvedSchema != null)
            {
                typeInfo.SetSchemaType(resolvedSchema);
                typeInfo.SetName(resolvedSchema.Name);

                // If the resolved type is an array, handle it
                if (resolvedSchema.Kind == SchemaKind.Array)
                {
                    typeInfo.SetIsDeprecated(true);
                    var arrayType = resolvedSchema.ArrayType;
                    if (arrayType != null && arrayType.ItemType != null)
                    {
                        typeInfo.ArrayItemTypeName = arrayType.ItemType.Name;
                        typeInfo.ArrayItemType = arrayType.ItemType;
                    }
                }
            }
            // If schema has a Title, it's likely a named schema that wasn't registered
            else if (!string.IsNullOrEmpty(schema.Title))
            {
                typeInfo.SetName(schema.Title);
                try
                {
                    typeInfo.SetSchemaType(_typeRegistry.Get(schema.Title));
                }
                catch (KeyNotFoundException)
                {
                    try
                    {
                        typeInfo.SetSchemaType(_typeRegistry.GetBySchema(schema));
                    }
                    catch (KeyNotFoundException)
                    {
                        // No cached type found
                    }
                }
            }
            else if (schema.Type == "object" || !string.IsNullOrEmpty(schema.Type))
            {
                // For object types, also try to look up in registry by schema content
                if (schema.Type == "object")
                {
                    try
                    {
                        // Try to find an existing schema with matching content
                        typeInfo.SetSchemaType(_typeRegistry.GetBySchema(schema));
                        typeInfo.SetName(typeInfo.GetSchemaType().Name);
                    }
                    catch (KeyNotFoundException)
                    {
                        typeInfo.SetName(schema.Type);
                        if (IsJavaScriptPrimitive(schema.Type))
                        {
                            typeInfo.SetSchemaType(this.CreatePrimitiveType(schema.Type, schema.Format));
                        }
                    }
                }
                else
                {
                    // Not an object type (e.g., string, integer)
                    typeInfo.SetName(ConvertOpenApiTypeToTypeScriptType(schema.Type, schema.Format));
                    // A binary string becomes a Blob and never a string primitive. The name is
                    // already "Blob" from ConvertOpenApiTypeToTypeScriptType.
                    if (IsJavaScriptPrimitive(schema.Type) && schema.Format != "binary")
                    {
                        typeInfo.SetSchemaType(this.CreatePrimitiveType(schema.Type, schema.Format));
                    }
                    else if (schema.Format == "binary")
                    {
                        // Handle binary format specially - create Blob primitive
                        var blobType = new SchemaDefinition
                        {
                            Name = "Blob",
                            StableId = "#/primitives/Blob",
                            Kind = SchemaKind.Primitive,
                            Format = new FormatFacet { Value = "binary" },
                            FacetKind = FacetKind.Generated,
                            IsExpanded = true
                        };
                        typeInfo.SetSchemaType(blobType);
                    }
                }
            }
            // Check if this is a parameter/query context - use FreeForm for any type
            else if (currentSchemaPath.StartsWith("parameters/"))
            {
                var freeFormType = new SchemaDefinition
                {
                    Name = "FreeForm",
                    StableId = "#/freeform/any",
                    Kind = SchemaKind.FreeForm,
                    Annotation = new Annotation
                    {
                        Kind = AnnotationKind.FreeForm,
                        Description = "Any type allowed",
                        AllowsAny = true
                    },
                    FacetKind = FacetKind.Generated,
                    IsExpanded = true
                };
                typeInfo.SetName("any");
                typeInfo.SetSchemaType(freeFormType);
            }
            else
            {
                // Generate synthetic name BEFORE setting resolved type so TypeName is available
                var schemaName = GenerateUniqueSchemaName(path, operationType, currentSchemaPath);
                var inlineType = new SchemaDefinition
                {
                    Name = schemaName,
                    StableId = "#/synthetic/" + schemaName,
                    Kind = SchemaKind.FreeForm,
                    Annotation = new Annotation
                    {
                        Kind = AnnotationKind.FreeForm,
                        Description = "Schema not defined in OpenAPI specification",
                        AllowsAny = true
                    },
                    FacetKind = FacetKind.Generated,
                    IsExpanded = true
                };

                // Register the type in the registry for consistency
                _typeRegistry.AddWithSource(inlineType.StableId, inlineType, null);

                // Set the resolved type
                typeInfo.SetName(schemaName);
                typeInfo.SetSchemaType(inlineType);
            }

            // If it's a primitive array (no reference), check for array type
            if (schema.Type == "array" && resolvedSchema == null)
            {
                typeInfo.SetIsDeprecated(true);

                // Extract array item type from schema.Items
                if (schema.Items == null)
                {
                    // An array without items is rejected with an exception rather than guessed.
                    throw new InvalidOperationException(
                        $"Array at path '{path}/{currentSchemaPath}' has no items schema. " +
                        $"Arrays must specify the type of their items in OpenAPI schema."
                    );
                }

                // Check if we're in a parameter context
                bool isParameterContext = currentSchemaPath.StartsWith("parameters/");

                // Also check if we're in a property context (properties within schemas should preserve the array type name)
                bool isPropertyContext = currentSchemaPath.Contains("/properties/");

                // Also check if we're in a response property context
                bool isResponsePropertyContext = currentSchemaPath.StartsWith("responses/") &&
                                                 currentSchemaPath.Contains("/properties/");

                // Recursively get the array item type name
                var arrayItemTypeInfo = ResolveSchema(
                    schema.Items,
                    path,
                    operationType,
                    $"{currentSchemaPath}/items"
                );

                var arrayItemTypeName = arrayItemTypeInfo.GetName();

                // The first clause is covered by isParameterContext. The item type is attached
                // only in parameter, property or response-property contexts.
                if (((isParameterContext && IsJavaScriptPrimitive(arrayItemTypeName)) || isParameterContext || isPropertyContext || isResponsePropertyContext))
                {
                    typeInfo.ArrayItemTypeName = arrayItemTypeName;
                    // If the item has no resolved type, the registry primitive is used.
                    // GetPrimitiveType throws if a primitive name is missing from the registry.
                    typeInfo.ArrayItemType = arrayItemTypeInfo.GetSchemaType() ?? GetPrimitiveType(arrayItemTypeName); // Ensure ArrayItemType is set for recursion
                }

                // Generate a unique name for the array type
                // Special handling: If item type is a reference, use it for the unique name too
                // This allows reuse of existing named schemas (like Error) while preserving the reference for resolution
                var uniqueArrayTypeName = arrayItemTypeName;

                // For a referenced item, the reference string is used in place of the item name.
                // This keeps the array linked to the named schema, for example
                // "#/components/schemas/Error".
                if (schema.Items.Reference != null)
                {
                    uniqueArrayTypeName = schema.Items.Reference.ReferenceV3 ?? ("#/components/schemas/" + schema.Items.Reference.Id);
                }

                var arrayTypeName = GenerateArrayTypeName(path, currentSchemaPath, uniqueArrayTypeName);

                // A null name comes only from a top-level body whose items are string, number,
                // integer or boolean. That array is built inline as "Array<string>" and is never
                // registered.
                if (arrayTypeName == null)
                {
                    // No array type name found, use arrayItemTypeName
                    typeInfo.ArrayItemTypeName = uniqueArrayTypeName;
                    typeInfo.ArrayItemType = arrayItemTypeInfo.GetSchemaType();

                    // Create new array type for inline types
                    var arrayTypeInfo = new ArrayConstraints
                    {
                        ItemTypeName = uniqueArrayTypeName,
                        Nullable = schema.Nullable,
                        MinItems = schema.MinItems,
                        MaxItems = schema.MaxItems,
                        UniqueItems = schema.UniqueItems,
                        ItemType = arrayItemTypeInfo.GetSchemaType()
                    };

                    var typeKind = new SchemaDefinition
                    {
                        Name = $"Array<{uniqueArrayTypeName}>",
                        Kind = SchemaKind.Array,
                        ArrayType = arrayTypeInfo,
                        FacetKind = FacetKind.Generated
                    };

                    typeInfo.SetSchemaType(typeKind);
                    typeInfo.SetName(typeKind.Name);
                }
                else
                {
                    // Use the existing or new array type name
                    var resolvedType = this.ResolveTypeByReference(arrayTypeName, schema, uniqueArrayTypeName);
                    typeInfo.SetSchemaType(resolvedType);
                    typeInfo.SetName(resolvedType.Name);
                }
            }
            else if (resolvedSchema != null &&
                         resolvedSchema.Kind == SchemaKind.Array)
            {
                // This is an array type from a reference - mark as array
                typeInfo.SetIsDeprecated(true);
            }

            return typeInfo;
        }

        /// <summary>
        /// Builds a registry name for an array from where it appears in the schema path. It returns
        /// null only for primitive items at a body root with no property name.
        /// </summary>
        private string? GenerateArrayTypeName(string path, string currentSchemaPath, string arrayItemTypeName)
        {
            string? arrayTypeName;

            if (!string.IsNullOrEmpty(currentSchemaPath))
            {
                // Extract context from the schema path to create unique array type names
                var pathParts = currentSchemaPath.Split('/', '~');

                // For parameter array: parameters/{index}/query or parameters/{index}/path
                if (pathParts.Length >= 2 && pathParts[0] == "parameters" && int.TryParse(pathParts[1], out _))
                {
                    // Extract the last segment from the path to determine context
                    var lastPathSegment = path.Split('/').LastOrDefault(p => !string.IsNullOrEmpty(p) && p != "{0}");
                    if (string.IsNullOrEmpty(lastPathSegment))
                        lastPathSegment = "items";

                    // Sanitize the segment to be a valid TypeScript identifier
                    var sanitizedSegment = System.Text.RegularExpressions.Regex.Replace(lastPathSegment ?? "", @"[^\w]", "");
                    if (!string.IsNullOrEmpty(sanitizedSegment) && char.IsDigit(sanitizedSegment[0]))
                        sanitizedSegment = "param_" + sanitizedSegment;

                    // Include array item type to avoid conflicts between different array types
                    var sanitizedItemType = System.Text.RegularExpressions.Regex.Replace(arrayItemTypeName ?? "Item", @"[^\w]", "");
                    // Example: path "/pets", schema path "parameters/0/query", item "string" gives
                    // "pets_parameters_0_stringArray".
                    arrayTypeName = $"{sanitizedSegment}_{pathParts[0]}_{pathParts[1]}_{sanitizedItemType}Array";
                }
                else
                {
                    // Get the property name (last meaningful segment of the schema path)
                    var propertyName = pathParts.LastOrDefault(p => !string.IsNullOrEmpty(p) && !char.IsDigit(p[0]) && p != "application" && p != "json" && p != "xml" && p != "content");

                    if (string.IsNullOrEmpty(propertyName) || propertyName == "responses")
                    {
                        // No meaningful property name (e.g., direct response body is an array)
                        // Try to use the array item type name for context
                        var sanitizedTypeName2 = System.Text.RegularExpressions.Regex.Replace(arrayItemTypeName ?? "Item", @"[^\w]", "");

                        // If arrayItemTypeName is a primitive (boolean, string, number, integer), don't try to append "Array" to it
                        // Return null to let the caller build the array type inline
                        if (arrayItemTypeName == "boolean" || arrayItemTypeName == "string" || arrayItemTypeName == "number" || arrayItemTypeName == "integer")
                        {
                            arrayTypeName = null;
                        }
                        else
                        {
                            // Example: item "Pet" gives "PetArray", and "#/components/schemas/Pet"
                            // sanitizes to "componentsschemasPetArray".
                            arrayTypeName = $"{sanitizedTypeName2}Array";
                        }
                    }
                    else
                    {
                        // Sanitize property name (remove special characters)
                        var sanitizedPropertyName = System.Text.RegularExpressions.Regex.Replace(propertyName, @"[^\w]", "");

                        // Ensure it starts with a letter (not a digit)
                        if (!string.IsNullOrEmpty(sanitizedPropertyName) && !char.IsDigit(sanitizedPropertyName[0]))
                        {
                            // Include array item type to ensure unique names for different item types within the same property
                            var sanitizedItemType = System.Text.RegularExpressions.Regex.Replace(arrayItemTypeName ?? "Item", @"[^\w]", "");
                            // Example: property "tags" with item "string" gives
                            // "tags_stringArray".
                            arrayTypeName = $"{sanitizedPropertyName}_{sanitizedItemType}Array";
                        }
                        else
                        {
                            arrayTypeName = this.GenerateSafeArrayTypeNameFallback(arrayItemTypeName);
                        }
                    }
                }
            }
            else
            {
                // Fallback: use the originally passed-in array item type name
                arrayTypeName = this.GenerateSafeArrayTypeNameFallback(arrayItemTypeName);
            }

            // A generated name may not start with a digit, so an underscore is added. Example:
            // "3dArray" becomes "_3dArray".
            if (!string.IsNullOrEmpty(arrayTypeName) && char.IsDigit(arrayTypeName[0]))
                arrayTypeName = "_" + arrayTypeName;

            return arrayTypeName;
        }

        /// <summary>
        /// The name always ends in Request, Response with the status code, Parameters or Schema,
        /// picked by a substring match on the path. When every segment is a placeholder, the
        /// resource part is "Resource".
        /// </summary>
        private string GenerateUniqueSchemaName(string path, OperationType operationType, string currentSchemaPath)
        {
            var method = operationType.ToString();
            var pathParts = path.Split('/').Where(p => !string.IsNullOrEmpty(p) && !p.StartsWith("{")).ToList();
            var resourceName = pathParts.LastOrDefault() ?? "Resource";

            // Capitalize first letter properly
            if (!string.IsNullOrEmpty(resourceName) && char.IsLower(resourceName[0]))
                resourceName = char.ToUpper(resourceName[0]) + resourceName.Substring(1);

            if (currentSchemaPath.Contains("requestBody"))
            {
                return $"{method}{resourceName}Request";
            }
            else if (currentSchemaPath.Contains("responses"))
            {
                var statusMatch = Regex.Match(currentSchemaPath, @"responses/(\d+)");
                if (statusMatch.Success)
                {
                    var statusCode = statusMatch.Groups[1].Value;
                    return $"{method}{resourceName}Response{statusCode}";
                }
                return $"{method}{resourceName}Response";
            }
            else if (currentSchemaPath.Contains("parameters"))
            {
                return $"{method}{resourceName}Parameters";
            }

            return $"{method}{resourceName}Schema";
        }

        /// <summary>
        /// The name carries 8 random hex characters, so the same input gives a different name on
        /// each call and never hits an existing registry entry.
        /// </summary>
        private string GenerateSafeArrayTypeNameFallback(string itemTypeName)
        {
            // Used when we don't have enough context to generate a unique name

            var sanitizedItemType = System.Text.RegularExpressions.Regex.Replace(
                string.IsNullOrEmpty(itemTypeName) ? "Item" : itemTypeName,
                @"[^\w]", ""
            );

            // Ensure it starts with letter
            if (!string.IsNullOrEmpty(sanitizedItemType) && char.IsDigit(sanitizedItemType[0]))
                sanitizedItemType = "_" + sanitizedItemType;

            // Create a more unique array name by appending a GUID segment
            return $"{sanitizedItemType}Array_{System.Guid.NewGuid().ToString("N").Substring(0, 8)}";
        }

        /// <summary>
        /// Returns the registered array type, or registers a new one under typeName. A base-name
        /// match is reused only when its ItemTypeName equals itemTypeName, so that different item
        /// types never share an array.
        /// </summary>
        private SchemaDefinition ResolveTypeByReference(string typeName, OpenApiSchema schema, string itemTypeName)
        {
            // Guard: without an item type name the array type can't be described
            if (string.IsNullOrEmpty(itemTypeName))
            {
                throw new System.InvalidOperationException(
                    $"Array type '{typeName}' has no item type information. " +
                    $"Arrays must specify the type of their items in OpenAPI schema."
                );
            }

            // First, check if the array type is already registered under this name
            try
            {
                var resolvedType = _typeRegistry.Get(typeName);
                return resolvedType;
            }
            catch (KeyNotFoundException)
            {
                // Try the base type name, reusing it only if it is an array of the same item type
                var baseType = IdentifierNaming.ToTypeName(typeName);
                try
                {
                    var resolvedArrayType = _typeRegistry.Get(baseType);
                    if (resolvedArrayType.Kind == SchemaKind.Array)
                    {
                        if (resolvedArrayType.ArrayType?.ItemTypeName == itemTypeName)
                        {
                            return resolvedArrayType;
                        }
                    }
                }
                catch (KeyNotFoundException)
                {
                    // Array type doesn't exist, will fall through
                }
            }

            // Array type doesn't exist in registry, create it on demand
            var arrayTypeInfo = new ArrayConstraints
            {
                ItemTypeName = itemTypeName,
                Nullable = schema.Nullable,
                MinItems = schema.MinItems,
                MaxItems = schema.MaxItems,
                UniqueItems = schema.UniqueItems
            };

            // Resolve the item type using the itemTypeName
            SchemaDefinition? itemType = null;
            // Primitive items come from the registry and throw if missing. A missing named item
            // leaves ItemType null, and the array is still registered.
            if (IsJavaScriptPrimitive(itemTypeName))
            {
                itemType = GetPrimitiveType(itemTypeName);
            }
            else
            {
                try
                {
                    itemType = _typeRegistry.Get(itemTypeName);
                    ExpandComposedSchemaInto(itemType);
                }
                catch (KeyNotFoundException)
                {
                    // Schema not found, will be resolved later
                }
            }
            arrayTypeInfo.ItemType = itemType;

            var arrayName = IdentifierNaming.ToTypeName(typeName);
            if (!string.IsNullOrEmpty(arrayName) && char.IsDigit(arrayName[0]))
                arrayName = "_" + arrayName;

            // Create array type
            var arrayType = new SchemaDefinition
            {
                Name = arrayName,
                StableId = typeName,
                Kind = SchemaKind.Array,
                ArrayType = arrayTypeInfo,
                FacetKind = FacetKind.Generated
            };

            _typeRegistry.AddWithSource(typeName, arrayType, schema);

            return arrayType;
        }

        /// <summary>
        /// Here "object" and "null" count as primitives too. The same list is repeated in
        /// TypeNameResolver and SchemaCycleMarker, so all three must change together.
        /// </summary>
        private bool IsJavaScriptPrimitive(string typeName)
        {
            return typeName == "string" || typeName == "integer" || typeName == "number" ||
                   typeName == "boolean" || typeName == "object" || typeName == "null";
        }

        private string ConvertOpenApiTypeToTypeScriptType(string openApiType, string? format)
        {
            if (openApiType == "string" && format == "binary")
            {
                return "Blob";
            }
            else
            {
                return openApiType;
            }
        }

        /// <summary>
        /// Look up a primitive type by name (string, integer, number, boolean, etc.)
        /// Primitive types are registered during Phase 1 discovery
        /// </summary>
        private SchemaDefinition? GetPrimitiveType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            // All primitive types should already exist in the registry from Phase 1 discovery
            try
            {
                var existingType = _typeRegistry.Get(typeName);
                this.ExpandComposedSchemaInto(existingType);
                return existingType;
            }
            catch (KeyNotFoundException)
            {
                // If not found and it's a primitive, that indicates a bug in Phase 1
                if (IsJavaScriptPrimitive(typeName))
                {
                    throw new System.InvalidOperationException(
                        $"Primitive type '{typeName}' not found in registry. " +
                        $"All primitive types should be registered during Phase 1 discovery.");
                }
                return null;
            }
        }

        private SchemaDefinition CreatePrimitiveType(string typeName, string? format)
        {
            // An explicit format takes priority over the default mapping. Example: an integer with
            // format int64 stores "int64", and one with no format stores "int32".
            var primitiveBuiltType = format ?? ConvertOpenApiTypeToTypeScriptLanguagePrimitive(typeName);
            var primitiveType = new SchemaDefinition
            {
                Name = typeName,
                StableId = string.IsNullOrEmpty(format) ? typeName : typeName + "/" + format,
                Kind = SchemaKind.Primitive,
                Format = new FormatFacet { Value = primitiveBuiltType },
                FacetKind = FacetKind.Generated,
                IsExpanded = true
            };
            return primitiveType;
        }

        private string ConvertOpenApiTypeToTypeScriptLanguagePrimitive(string openApiType)
        {
            return openApiType switch
            {
                "string" => "string",
                "integer" => "int32",
                "number" => "double",
                "boolean" => "boolean",
                _ => openApiType
            };
        }

        /// <summary>
        /// Recursively expand this type and the types it references (properties, array items, map values).
        /// </summary>
        private void ExpandComposedSchemaInto(SchemaDefinition? schema)
        {
            // Guard against null and already-expanded types to prevent infinite loops
            if (schema == null || schema.IsExpanded)
            {
                return;
            }

            // Mark as expanded BEFORE recursing to prevent infinite loops with cycles
            schema.IsExpanded = true;

            // Expand the types this type references
            switch (schema.Kind)
            {
                case SchemaKind.Object:
                    {
                        var objectType = schema.ObjectType;
                        if (objectType?.Properties != null)
                        {
                            foreach (var prop in objectType.Properties.Values)
                            {
                                if (prop.ResolvedType != null)
                                {
                                    this.ExpandComposedSchemaInto(prop.ResolvedType);
                                }
                                if (prop.ItemType != null)
                                {
                                    this.ExpandComposedSchemaInto(prop.ItemType);
                                }
                            }
                        }
                    }
                    break;
                case SchemaKind.Array:
                    {
                        var innerType = schema.ArrayType?.ItemType;
                        if (innerType != null)
                        {
                            this.ExpandComposedSchemaInto(innerType);
                        }
                    }
                    break;
                case SchemaKind.Map:
                    {
                        var valueType = schema.MapType?.ValueType;
                        if (valueType != null)
                        {
                            this.ExpandComposedSchemaInto(valueType);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Check if a schema is a complex nested inline schema that should be resolved to a shared type
        /// </summary>
        private bool IsComplexNestedInlineSchema(OpenApiSchema? schema)
        {
            if (schema == null)
                return false;

            // Check for array of complex types
            if (schema.Type == "array")
            {
                var items = schema.Items;
                if (items == null)
                    return false;

                // Array with items that are themselves arrays
                if (items.Type == "array")
                    return true;

                // Array with items that have additionalProperties (nested objects)
                if (items.Type == "object" && items.AdditionalProperties != null)
                    return true;

                return false;
            }

            // Check for object with additionalProperties (Record<string, ComplexType>)
            if (schema.Type == "object" && schema.AdditionalProperties != null)
                return true;

            return false;
        }
    }
}
