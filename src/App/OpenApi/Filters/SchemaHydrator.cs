/*
 * Links the schema definitions already in the registry to each other and builds definitions for
 * schemas met along the way. Hydrate(document) keeps the document for later source-schema lookups
 * and walks the registry entries. Each definition goes by kind to a method that turns stored
 * type-name strings into references to SchemaDefinition objects, then rewrites those strings
 * through the canonical path updater. Only after every entry is done are cycles marked and types
 * flattened. Lookups go through GetOrCreatePrimitiveType, which caches primitive definitions and
 * adds placeholders for external references, and CreateTypeInfo uses the same resolution for a
 * single schema outside that pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.OpenApi.Models.SchemaContext;
using Microsoft.OpenApi.Models;

namespace App.OpenApi.Filters {

    internal class SchemaHydrator : IDocumentHydrator {

        private readonly GenerationOptions typeRegistry;

        private readonly ISchemaClassifier typeKindDetermination;

        private readonly IAllOfPropertyMerger allOfPropertyMerger;

        private readonly ITypeCategorizer typeCategorizer;

        private readonly IRootTypeDetector rootTypeDetector;

        private readonly IExternalReferenceResolver externalTypeHandler;

        private readonly ICanonicalPathUpdater canonicalPathUpdater;

        /// <summary>
        /// Filled whenever a primitive lookup succeeds; GetPrimitiveTypeFallback answers from it
        /// before consulting the registry.
        /// </summary>
        private readonly Dictionary<string, SchemaDefinition> primitiveTypeCache;

        /// <summary>
        /// Set by Hydrate and read by GetSchemaForType; until Hydrate has run, every source-schema
        /// lookup returns null, so the schema-driven branches in the hydrate methods are skipped.
        /// </summary>
        private OpenApiDocument? document;

        public SchemaHydrator(GenerationOptions typeRegistry, ISchemaClassifier typeKindDetermination, IAllOfPropertyMerger allOfPropertyMerger, ITypeCategorizer typeCategorizer, IRootTypeDetector rootTypeDetector, IExternalReferenceResolver externalTypeHandler, ICanonicalPathUpdater canonicalPathUpdater) {
            this.typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof (typeRegistry));
            this.typeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof (typeKindDetermination));
            this.allOfPropertyMerger = allOfPropertyMerger ?? throw new ArgumentNullException(nameof (allOfPropertyMerger));
            this.typeCategorizer = typeCategorizer ?? throw new ArgumentNullException(nameof (typeCategorizer));
            this.rootTypeDetector = rootTypeDetector ?? throw new ArgumentNullException(nameof (rootTypeDetector));
            this.externalTypeHandler = externalTypeHandler ?? throw new ArgumentNullException(nameof (externalTypeHandler));
            this.canonicalPathUpdater = canonicalPathUpdater ?? throw new ArgumentNullException(nameof (canonicalPathUpdater));
            this.primitiveTypeCache =
                   new Dictionary<string, SchemaDefinition> ();
        }

        public void Hydrate(OpenApiDocument document) {
            this.document = document;
            // Entries() is a copy, so the types registered while the loop runs do not disturb it.
            Dictionary<string, SchemaDefinition> allTypes = this.typeRegistry.Entries();
            // Each definition is changed in place rather than replaced, so other entries that
            // already hold it see the new links.
            foreach (KeyValuePair<string, SchemaDefinition> entry in allTypes) {
                SchemaDefinition type = entry.Value;
                this.Hydrate(type, allTypes);
            }
            // Cycle marking and flattening run after the loop, so they see every entry with its
            // links and canonical names already set.
            this.rootTypeDetector.MarkSchemaCycles(allTypes);
            this.typeCategorizer.Flatten(allTypes);
        }

        /// <summary>
        /// Recovers the source OpenAPI schema only for definitions whose OriginalSchemaName is a
        /// components path; e.g. "#/components/schemas/Pet" is looked up as "Pet" in the stored
        /// document. Inline or synthetic names, a missing document or a missing key all give null.
        /// </summary>
        private OpenApiSchema? GetSchemaForType(SchemaDefinition type) {
            if (type.OriginalSchemaName?.StartsWith("#/components/schemas/") == true) {
                string schemaName = type.OriginalSchemaName.Replace("#/components/schemas/",
                            "");
                OpenApiSchema? schema = null;
                if (this.document?.Components?.Schemas?.TryGetValue(schemaName, out schema) == true) {
                    return schema;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a single schema against the current registry entries. Named and primitive types
        /// come back as the registered definitions, while dictionary, inline object, array and
        /// fallback shapes come back as new synthetic definitions that are not added to the
        /// registry.
        /// </summary>
        public SchemaDefinition? CreateTypeInfo(OpenApiSchema schema) {
            Dictionary<string, SchemaDefinition> allTypes = this.typeRegistry.Entries();
            return this.GetTypeNameForSchema(schema,
                        allTypes);
        }

        /// <summary>
        /// Checks run in a fixed order: reference, then any scalar type name, then object as
        /// dictionary, object with properties, array with items, and finally the Any fallback. An
        /// object with both properties and additionalProperties takes the properties branch.
        /// </summary>
        private SchemaDefinition? GetTypeNameForSchema(OpenApiSchema? schema, Dictionary<string, SchemaDefinition> allTypes) {
            if (schema == null) {
                return null;
            }
            // A reference resolves to the registered definition itself, and OriginalSchemaName is
            // overwritten on that shared object, so every holder of it sees the reference path. A
            // missing target that is not external throws KeyNotFoundException from
            // GetOrCreatePrimitiveType.
            if (schema.Reference != null) {
                string reference = schema.Reference.ReferenceV3 ?? $"#/components/schemas/{schema.Reference.Id}";
                SchemaDefinition? referencedType = this.GetOrCreatePrimitiveType(reference);
                if (referencedType != null) {
                    referencedType.OriginalSchemaName = reference;
                }
                return referencedType;
            }
            // Any non-empty type other than object or array is looked up by its literal name; e.g.
            // "string" returns the registered primitive, while names outside the primitive set go
            // to the registry and may throw.
            if ((!string.IsNullOrEmpty(schema.Type)) && schema.Type != "object" && schema.Type !=
                        "array") {
                return this.GetOrCreatePrimitiveType(schema.Type!);
            }
            if (schema.Type == "object" && schema.AdditionalProperties !=
                        null) {
                if (schema.Properties ==
                        null || schema.Properties.Count == 0) {
                    // The value schema is resolved recursively; when it yields null, the value
                    // name falls back to "object".
                    SchemaDefinition? valueType = this.GetTypeNameForSchema(schema.AdditionalProperties, allTypes);
                    SchemaDefinition dictionaryType = new SchemaDefinition {
                        Name = "Dictionary"
                    };
                    dictionaryType.SetKind(SchemaKind.Dictionary);
                    dictionaryType.SetFacetKind(FacetKind.Synthetic);
                    SchemaContext dictionaryInfo = new SchemaContext {
                        KeyType = "string", ValueTypeName = valueType?.Name ?? "object", ValueType = valueType
                    };
                    dictionaryType.SetData(dictionaryInfo);
                    return dictionaryType;
                }
            }
            if (schema.Type == "object" && schema.Properties !=
                        null && schema.Properties.Count > 0) {
                // Properties are resolved recursively with the same rules, so nested inline
                // objects become nested synthetic definitions.
                ObjectSchema objectInfo = new ObjectSchema {
                    Properties = new Dictionary<string, PropertyDefinition>()
                };
                objectInfo.RequiredProperties =
                                schema.Required?.ToList() ?? new List<string> ();
                objectInfo.AdditionalPropertiesAllowed = schema.AdditionalPropertiesAllowed;
                foreach (KeyValuePair<string, OpenApiSchema> property in schema.Properties) {
                    SchemaDefinition? propertyType = this.GetTypeNameForSchema(property.Value,
                                allTypes);
                    objectInfo.Properties[property.Key] =
                                    new PropertyDefinition {
                        ItemTypeName = propertyType?.Name ?? "object",
                        ItemType = propertyType,
                        IsRequired = schema.Required?.Contains(property.Key) == true,
                        Nullable = property.Value.Nullable,
                        Description = property.Value.Description,
                        Format = property.Value.Format
                    };
                }
                // A new GUID in format N (32 hex digits) gives each inline object a distinct
                // OriginalSchemaName, while Name stays "InlineObject" for all of them.
                string inlineName = $"InlineObject_{Guid.NewGuid():N}";
                SchemaDefinition inlineType =
                                new SchemaDefinition {
                    Name = "InlineObject",
                    OriginalSchemaName = inlineName
                };
                inlineType.SetKind(SchemaKind.Object);
                inlineType.SetFacetKind(FacetKind.Synthetic);
                inlineType.SetIncludeHidden(true);
                inlineType.SetData(objectInfo);
                return inlineType;
            }
            if (schema.Type == "array" && schema.Items !=
                        null) {
                SchemaDefinition? itemType = this.GetTypeNameForSchema(schema.Items,
                            allTypes);
                SchemaDefinition arrayType = new SchemaDefinition {
                    Name = "Array"
                };
                arrayType.SetKind(SchemaKind.Array);
                arrayType.SetFacetKind(FacetKind.Synthetic);
                ArrayConstraints arrayInfo = new ArrayConstraints {
                    ItemTypeName = itemType?.Name ?? "object", ItemType = itemType
                };
                arrayType.SetData(arrayInfo);
                return arrayType;
            }
            // Reached for schemas with no type, objects with neither properties nor
            // additionalProperties, and arrays without items.
            SchemaDefinition fallbackType = new SchemaDefinition {
                Name = "object"
            };
            fallbackType.SetKind(SchemaKind.Any);
            fallbackType.SetFacetKind(FacetKind.Synthetic);
            return fallbackType;
        }

        /// <summary>
        /// Kinds do not go to the same-named handler: ConstrainedPrimitive goes to HydrateEnumType,
        /// Enumeration to HydrateUnionType and Union to HydrateIntersectionType. The Primitive,
        /// ConstrainedPrimitive, Enumeration and Any handlers do nothing, and any kind not listed,
        /// such as Unknown, throws NotSupportedException.
        /// </summary>
        private void Hydrate(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            switch (type.GetKind()) {
            case SchemaKind.Primitive:
                this.HydratePrimitiveType(type);
                break;

            case SchemaKind.ConstrainedPrimitive:
                this.HydrateEnumType(type);
                break;

            case SchemaKind.Object:
                this.HydrateObjectType(type,
                        allTypes);
                break;

            case SchemaKind.Array:
                this.HydrateArrayType(type,
                        allTypes);
                break;

            case SchemaKind.Enumeration:
                this.HydrateUnionType(type);
                break;

            case SchemaKind.Reference:
                this.HydrateReferenceType(type,
                        allTypes);
                break;

            case SchemaKind.Union:
                this.HydrateIntersectionType(type,
                        allTypes);
                break;

            case SchemaKind.Any:
                this.HydrateAnyType(type);
                break;

            case SchemaKind.Dictionary:
                this.HydrateDictionaryType(type,
                        allTypes);
                break;

            default:
                throw new NotSupportedException($"Type kind '{type.GetKind()}' is not supported for hydration");
            }
        }

        private void HydratePrimitiveType(SchemaDefinition type) {}

        private void HydrateObjectType(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            if (type.GetObjectType() == null) {
                throw new InvalidOperationException($"Object type '{type.Name}' has null ObjectInfo");
            }
            // An ArrayItemObject_ definition registered without properties gets them from the
            // source schema held by the registry. This comes before the allOf merge and the
            // property loop, so the recovered properties are linked too.
            if (type.GetObjectType()?.Properties.Count == 0 && type.OriginalSchemaName.StartsWith("ArrayItemObject_")) {
                OpenApiSchema? schema = this.typeRegistry.ToSchema(type.OriginalSchemaName);
                if (schema != null && schema.Properties != null && schema.Properties.Count > 0) {
                    this.PopulateObjectPropertiesFromSchema(type, schema);
                }
            }
            // The allOf merge runs before the loop, so any properties it adds are also linked and
            // canonicalized.
            if (type.GetObjectType()?.AllOfTypePaths != null && type.GetObjectType()?.AllOfTypePaths.Count > 0) {
                this.allOfPropertyMerger.CopyInheritedProperties(type, allTypes);
            }
            foreach (KeyValuePair<string, PropertyDefinition> entry in type.GetObjectType()!.Properties) {
                string propertyName = entry.Key;
                PropertyDefinition property = entry.Value;
                // Array properties first consult the owner's source schema. Items that are an
                // object with additionalProperties and no properties become an unnamed dictionary
                // definition, and continue skips the name rewriting below. This works only for
                // owners whose OriginalSchemaName is a components path.
                if (property.IsArray) {
                    OpenApiSchema? ownerSchema = this.GetSchemaForType(type);
                    OpenApiSchema? propertySchema = null;
                    if (ownerSchema?.Properties?.TryGetValue(propertyName, out propertySchema) == true) {
                        if (propertySchema.Items?.Type == "object" && propertySchema.Items.AdditionalProperties != null) {
                            if (propertySchema.Items.Properties == null || propertySchema.Items.Properties.Count == 0) {
                                SchemaDefinition? valueType = this.GetTypeNameForSchema(
                                               propertySchema.Items.AdditionalProperties,
                                               allTypes);
                                SchemaDefinition dictionaryType = new SchemaDefinition();
                                dictionaryType.SetKind(SchemaKind.Dictionary);
                                SchemaContext dictionaryInfo = new SchemaContext {
                                    KeyType = "string", ValueTypeName = valueType?.Name ?? "object", ValueType = valueType
                                };
                                dictionaryType.SetData(dictionaryInfo);
                                property.ArrayItemType = dictionaryType;
                                continue;
                            }
                        }
                    }
                    // Without usable source items, an item name of "dictionary" plus a value name
                    // builds the dictionary from those names; ArrayItemTypeName stays "dictionary"
                    // here.
                    if (property.ArrayItemTypeName == "dictionary" && !
                                string.IsNullOrEmpty(
                                    property.DictionaryValueTypeName)) {
                        SchemaDefinition dictionaryType = new SchemaDefinition();
                        dictionaryType.SetKind(SchemaKind.Dictionary);
                        SchemaContext dictionaryInfo = new SchemaContext {
                            KeyType = "string",
                            ValueTypeName = property.DictionaryValueTypeName,
                            ValueType = this.GetOrCreatePrimitiveType(
                                    property.DictionaryValueTypeName!)
                        };
                        dictionaryType.SetData(dictionaryInfo);
                        property.ArrayItemType = dictionaryType;
                    } else if (!string.IsNullOrEmpty(property.ArrayItemTypeName)) {
                        property.ArrayItemType =
                                            this.GetOrCreatePrimitiveType(
                                                    property.ArrayItemTypeName!);
                        property.ArrayItemTypeName =
                                            this.canonicalPathUpdater.ResolveReferencedTypeName(property.ArrayItemTypeName!);
                    } else {
                        property.ArrayItemTypeName = "object";
                        property.ArrayItemType =
                                            this.GetOrCreatePrimitiveType("object");
                    }
                } else if (property.IsDictionary) {
                    if (string.IsNullOrEmpty(property.DictionaryValueTypeName)) {
                        throw new InvalidOperationException($"Dictionary property in object type '{type.Name}' has null or empty DictionaryValueTypeName");
                    }
                    property.DictionaryValueType =
                                this.GetOrCreatePrimitiveType(property.DictionaryValueTypeName!);
                    property.DictionaryValueTypeName =
                                this.canonicalPathUpdater.ResolveReferencedTypeName(property.DictionaryValueTypeName!);
                } else {
                    // Plain properties always get ItemType linked, but ItemTypeName is rewritten
                    // only when InlineObjectSchemaName is set; other names keep their stored form.
                    if (string.IsNullOrEmpty(property.ItemTypeName)) {
                        throw new InvalidOperationException($"Property '{propertyName}' in object type '{type.Name}' has null or empty TypeName");
                    }
                    property.ItemType =
                                this.GetOrCreatePrimitiveType(property.ItemTypeName!);
                    if (property.InlineObjectSchemaName != null) {
                        property.ItemTypeName =
                                        this.canonicalPathUpdater.ResolveReferencedTypeName(property.ItemTypeName!);
                    }
                }
            }
        }

        /// <summary>
        /// Requires array data and a non-empty item name. A "dictionary" item is built from the
        /// source schema's items when the document has them, else from DictionaryValueTypeName,
        /// else the method throws. Any other item name is looked up directly, and lookup failures
        /// are rethrown unchanged.
        /// </summary>
        private void HydrateArrayType(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            if (type.GetArrayType() == null) {
                throw new InvalidOperationException($"Array type '{type.Name}' has null ArrayInfo");
            }
            if (string.IsNullOrEmpty(type.GetArrayType()!.ItemTypeName)) {
                throw new InvalidOperationException($"Array type '{type.Name}' has null or empty ItemTypeName");
            }
            if (type.GetArrayType()!.ItemTypeName == "dictionary") {
                OpenApiSchema? schema = this.GetSchemaForType(type);
                if (schema?.Items != null && schema.Items.Type == "object" && schema.Items.AdditionalProperties != null) {
                    SchemaDefinition? valueType = this.GetTypeNameForSchema(schema.Items.AdditionalProperties,
                                allTypes);
                    SchemaDefinition dictionaryType = new SchemaDefinition();
                    dictionaryType.SetKind(SchemaKind.Dictionary);
                    SchemaContext dictionaryInfo = new SchemaContext {
                        KeyType = "string", ValueTypeName = valueType?.Name ?? "object", ValueType = valueType
                    };
                    dictionaryType.SetData(dictionaryInfo);
                    type.GetArrayType()!.ItemType = dictionaryType;
                } else if (!string.IsNullOrEmpty(type.GetArrayType()!.DictionaryValueTypeName)) {
                    SchemaDefinition dictionaryType = new SchemaDefinition();
                    dictionaryType.SetKind(SchemaKind.Dictionary);
                    SchemaContext dictionaryInfo = new SchemaContext {
                        KeyType = "string",
                        ValueTypeName = type.GetArrayType()!.DictionaryValueTypeName,
                        ValueType =
                                            this.GetOrCreatePrimitiveType(
                                                    type.GetArrayType()!.DictionaryValueTypeName!)
                    };
                    dictionaryType.SetData(dictionaryInfo);
                    type.GetArrayType()!.ItemType = dictionaryType;
                } else {
                    throw new InvalidOperationException($"Array type '{type.Name}' has ItemTypeName='dictionary' but couldn't resolve dictionary structure");
                }
            } else {
                try {
                    type.GetArrayType()!.ItemType = this.GetOrCreatePrimitiveType(type.GetArrayType()!.ItemTypeName!);
                }
                catch (Exception) {
                    throw;
                }
            }
            // Runs for both branches, so even "dictionary" passes through the canonical path
            // updater; it comes after the lookups because they use the stored name.
            type.GetArrayType()!.ItemTypeName =
                        this.canonicalPathUpdater.ResolveReferencedTypeName(type.GetArrayType()!.ItemTypeName!);
        }

        private void HydrateUnionType(SchemaDefinition type) {}

        /// <summary>
        /// The target is looked up by the stored ReferenceString before that string is replaced by
        /// its canonical form. A missing target that is not external propagates
        /// KeyNotFoundException and stops the whole Hydrate pass.
        /// </summary>
        private void HydrateReferenceType(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            if (type.GetReference() == null) {
                throw new InvalidOperationException($"Reference type '{type.Name}' has null ReferenceInfo");
            }
            if (string.IsNullOrEmpty(type.GetReference()!.ReferenceString)) {
                throw new InvalidOperationException($"Reference type '{type.Name}' has null or empty ReferenceString");
            }
            type.GetReference()!.ReferencedType =
                        this.GetOrCreatePrimitiveType(type.GetReference()!.ReferenceString!);
            type.GetReference()!.ReferenceString =
                        this.canonicalPathUpdater.ResolveReferencedTypeName(type.GetReference()!.ReferenceString!);
        }

        /// <summary>
        /// Handles SchemaKind.Union. Missing composition data or an empty path list is skipped
        /// silently. Unlike references, each path is canonicalized first, and the canonical form is
        /// used for the lookup.
        /// </summary>
        private void HydrateIntersectionType(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            if (type.GetComposition() == null) {
                return;
            }
            if (type.GetComposition()?.TypePaths == null || type.GetComposition()?.TypePaths.Count == 0) {
                return;
            }
            // TypePaths is rebuilt into this list and swapped in at the end, so every position
            // keeps one entry. ResolvedTypes is replaced, while ResolvedTypeNames is appended to.
            List<string> resolvedPaths =
                        new List<string> {
                };
            type.GetComposition()!.ResolvedTypes =
                        new List<CompositeMemberInfo> {
                };
            for (int index = 0; index < type.GetComposition()!.TypePaths.Count; index++) {
                string typePath = type.GetComposition()!.TypePaths[index];
                // An empty path keeps its slot in TypePaths and gets a null in ResolvedTypeNames
                // but adds no member, so ResolvedTypes can be shorter than TypePaths.
                if (string.IsNullOrEmpty(typePath)) {
                    resolvedPaths.Add(typePath!);
                    type.GetComposition()!.ResolvedTypeNames.Add(null);
                    continue;
                }
                try {
                    string canonicalPath = this.canonicalPathUpdater.ResolveReferencedTypeName(typePath);
                    SchemaDefinition? resolvedType = this.GetOrCreatePrimitiveType(canonicalPath);
                    resolvedPaths.Add(canonicalPath);
                    type.GetComposition()!.ResolvedTypeNames.Add(resolvedType);
                    CompositeMemberInfo member =
                                    new CompositeMemberInfo {
                        ReferenceString = canonicalPath,
                        ReferencedTypeName = resolvedType?.Name ?? this.CleanTypeName(canonicalPath),
                        ReferencedType = resolvedType
                    };
                    type.GetComposition()!.ResolvedTypes.Add(member);
                }
                catch (KeyNotFoundException) {
                    resolvedPaths.Add(typePath);
                    type.GetComposition()!.ResolvedTypeNames.Add(null);
                    CompositeMemberInfo member =
                                    new CompositeMemberInfo {
                        ReferenceString = typePath,
                        ReferencedTypeName = this.CleanTypeName(typePath),
                        ReferencedType = null
                    };
                    type.GetComposition()!.ResolvedTypes.Add(member);
                }
            }
            type.GetComposition()!.TypePaths = resolvedPaths;
        }

        /// <summary>
        /// Strips the components prefix only at the start; other strings, null and empty are
        /// returned unchanged.
        /// </summary>
        private string CleanTypeName(string typeName) {
            if (string.IsNullOrEmpty(typeName)) {
                return typeName;
            }
            if (typeName.StartsWith("#/components/schemas/")) {
                return typeName.Substring("#/components/schemas/".Length);
            }
            return typeName;
        }

        private void HydrateAnyType(SchemaDefinition type) {}

        private void HydrateEnumType(SchemaDefinition type) {}

        /// <summary>
        /// Key and value definitions are linked only when their names are non-empty; the key name
        /// is not canonicalized, but the value name is.
        /// </summary>
        private void HydrateDictionaryType(SchemaDefinition type, Dictionary<string, SchemaDefinition> allTypes) {
            if (type.GetDictionary() == null) {
                throw new InvalidOperationException($"Dictionary type '{type.Name}' has null DictionaryInfo");
            }
            if (!string.IsNullOrEmpty(type.GetDictionary()!
                            .KeyType)) {
                type.GetDictionary()!.KeyTypeDefinition =
                            this.GetOrCreatePrimitiveType(type.GetDictionary()!
                                            .KeyType!);
            }
            if (!string.IsNullOrEmpty(type.GetDictionary()!
                            .ValueTypeName)) {
                // For "object" or "array" values, the source schema's additionalProperties, when
                // present, gives a full synthetic definition via GetTypeNameForSchema. Otherwise
                // the name lookup runs, which yields null for "array".
                if (type.GetDictionary()!
                                .ValueTypeName == "object" || type.GetDictionary()!
                                .ValueTypeName == "array") {
                    OpenApiSchema? schema = this.GetSchemaForType(type);
                    if (schema?.AdditionalProperties != null) {
                        type.GetDictionary()!.ValueType = this.GetTypeNameForSchema(schema.AdditionalProperties,
                                    allTypes);
                    } else {
                        type.GetDictionary()!.ValueType =
                                        this.GetOrCreatePrimitiveType(type.GetDictionary()!
                                                        .ValueTypeName!);
                    }
                } else {
                    type.GetDictionary()!.ValueType =
                                    this.GetOrCreatePrimitiveType(type.GetDictionary()!
                                                    .ValueTypeName!);
                }
                type.GetDictionary()!.ValueTypeName =
                                this.canonicalPathUpdater.ResolveReferencedTypeName(type.GetDictionary()!.
                                                ValueTypeName!);
            }
        }

        /// <summary>
        /// "array" and "dictionary" have no standalone definition and return null. The six
        /// primitive names come from the registry and are cached, falling back to
        /// GetPrimitiveTypeFallback when the registry returns null or lacks them. Other names must
        /// be registered: on a miss, an external reference gets a placeholder, and anything else
        /// rethrows KeyNotFoundException, which HydrateIntersectionType catches.
        /// </summary>
        private SchemaDefinition? GetOrCreatePrimitiveType(string typeName) {
            if (typeName == "array" || typeName == "dictionary") {
                return null;
            }
            if (this.IsPrimitiveType(typeName)) {
                try {
                    SchemaDefinition? registered = this.typeRegistry.Get(typeName);
                    if (registered != null) {
                        this.primitiveTypeCache[typeName] = registered;
                        return registered;
                    }
                }
                catch (KeyNotFoundException) {} return this.GetPrimitiveTypeFallback(typeName);
            }
            try {
                return this.typeRegistry.Get(typeName);
            }
            catch (KeyNotFoundException) {
                if (this.externalTypeHandler.IsExternalReference(typeName)) {
                    SchemaDefinition externalType = this.externalTypeHandler.CreateExternalTypePlaceholder(typeName);
                    // The placeholder is stored under the requested name in the dictionary
                    // returned by Entries().
                    this.typeRegistry.Entries()[typeName] = externalType;
                    return externalType;
                }
                throw;
            }
        }

        private bool IsPrimitiveType(string typeName) {
            return typeName == "string" || typeName == "integer" || typeName == "number" || typeName == "boolean" || typeName ==
                        "object" || typeName == "null";
        }

        /// <summary>
        /// Checks the cache first, then the registry. A primitive missing from both raises
        /// InvalidOperationException, not the KeyNotFoundException that callers catch for other
        /// names.
        /// </summary>
        private SchemaDefinition GetPrimitiveTypeFallback(string typeName) {
            if (this.primitiveTypeCache.TryGetValue(typeName, out SchemaDefinition? cached)) {
                return cached;
            }
            try {
                SchemaDefinition registered = this.typeRegistry.Get(typeName);
                this.primitiveTypeCache[typeName] = registered;
                return registered;
            }
            catch (KeyNotFoundException) {
                throw new InvalidOperationException($"Primitive type '{typeName}' not found in registry. " + $"All primitive types should be registered during Phase 1 discovery.");
            }
        }

        /// <summary>
        /// Rebuilds property definitions from the source schema, overwriting same-named entries and
        /// replacing RequiredProperties. ItemTypeName comes from GetSchemaTypeName, so array
        /// properties get "array", dictionaries "dictionary", and inline objects a freshly
        /// registered name. The definition-valued fields are left for the property loop in
        /// HydrateObjectType.
        /// </summary>
        private void PopulateObjectPropertiesFromSchema(SchemaDefinition type, OpenApiSchema schema) {
            if (schema.Properties == null || schema.Properties.Count == 0) {
                return;
            }
            foreach (KeyValuePair<string, OpenApiSchema> entry in schema.Properties) {
                PropertyDefinition property =
                                new PropertyDefinition {
                    ItemTypeName = this.GetSchemaTypeName(entry.Value),
                    IsRequired = schema.Required?.Contains(entry.Key) == true,
                    Nullable = entry.Value.Nullable,
                    Description = entry.Value.Description,
                    IsArray = entry.Value.Type == "array",
                    IsDictionary = entry.Value.Type == "object" && entry.Value.AdditionalProperties != null
                };
                if (property.IsArray && entry.Value.Items != null) {
                    // Arrays of arrays get a named array definition, e.g. type "Grid" and property
                    // "cells" give "Grid_cells_NestedArray". It is registered only if that name is
                    // absent, so a second call builds one but keeps the first.
                    if (entry.Value.Items.Type == "array") {
                        string nestedName =
                                        $"{type.Name}_{entry.Key}_NestedArray";
                        SchemaDefinition nestedType =
                                        this.CreateArrayTypeFromSchema(nestedName,
                                                    entry.Value.Items);
                        try {
                            this.typeRegistry.Get(nestedName);
                        }
                        catch (KeyNotFoundException) {
                            this.typeRegistry.AddWithSource(nestedName, nestedType,
                                        entry.Value.Items);
                        }
                        property.ArrayItemTypeName = nestedName;
                    } else {
                        property.ArrayItemTypeName = this.GetSchemaTypeName(entry.Value.Items);
                    }
                }
                if (property.IsDictionary && entry.Value.AdditionalProperties != null) {
                    property.DictionaryValueTypeName = this.GetSchemaTypeName(entry.Value.AdditionalProperties);
                }
                type.GetObjectType()!.Properties[entry.Key] =
                                property;
            }
            type.GetObjectType()!.RequiredProperties =
                        schema.Required?.ToList() ??
                        new List<string> {
            };
        }

        /// <summary>
        /// Recurses for each nesting level, naming the inner array "{name}_Inner" and registering
        /// it if absent; the outer definition is returned unregistered for the caller to add.
        /// Nullability, item bounds and uniqueness are copied from the schema.
        /// </summary>
        private SchemaDefinition CreateArrayTypeFromSchema(string name, OpenApiSchema schema) {
            string itemTypeName;
            if (schema.Items?.Type == "array") {
                string innerName =
                            $"{name}_Inner";
                SchemaDefinition innerType = this.CreateArrayTypeFromSchema(innerName,
                            schema.Items);
                try {
                    this.typeRegistry.Get(innerName);
                }
                catch (KeyNotFoundException) {
                    this.typeRegistry.AddWithSource(innerName, innerType, schema.Items);
                }
                itemTypeName = innerName;
            } else {
                itemTypeName = this.GetSchemaTypeName(schema.Items);
            }
            SchemaDefinition arrayType =
                        new SchemaDefinition {
                Name = IdentifierNaming.ToTypeName(
                            name),
                OriginalSchemaName = name
            };
            arrayType.SetKind(SchemaKind.Array);
            ArrayConstraints arrayInfo =
                        new ArrayConstraints();
            arrayInfo.ItemTypeName = itemTypeName;
            arrayInfo.IsNullable = schema.Nullable;
            arrayInfo.MinItems = schema.MinItems;
            arrayInfo.MaxItems = schema.MaxItems;
            arrayInfo.IsUniqueItems = schema.UniqueItems;
            arrayType.SetData(arrayInfo);
            return arrayType;
        }

        /// <summary>
        /// Maps a schema to the name string the hydrate methods later look up: a reference path,
        /// the literal type, "array", "dictionary" for objects with additionalProperties (even with
        /// properties), or "object" when no type is set. An object with only properties registers a
        /// new inline object type and returns its generated name; an object with neither throws.
        /// </summary>
        private string GetSchemaTypeName(OpenApiSchema schema) {
            if (schema.Reference != null) {
                return schema.Reference.ReferenceV3 ?? $"#/components/schemas/{schema.Reference.Id}";
            }
            if (!string.IsNullOrEmpty(schema.Type)) {
                switch (schema.Type) {
                case "string":
                    return "string";

                case "integer":
                    return "integer";

                case "number":
                    return "number";

                case "boolean":
                    return "boolean";

                case "array":
                    return "array";

                case "object":
                    if (schema.AdditionalProperties != null) {
                        return "dictionary";
                    }
                    break;

                default:
                    return schema.Type;
                }
                if (schema.Properties != null && schema.Properties.Count > 0) {
                    string inlineName = $"InlinePropertyObject_{Guid.NewGuid():N}";
                    this.CreateObjectTypeFromSchema(inlineName,
                                new OpenApiSchema {
                        Type = "object",
                        Properties = schema.Properties,
                        Required = schema.Required,
                        AdditionalPropertiesAllowed = false
                    });
                    return inlineName;
                }
                throw new InvalidOperationException("Object schema has no properties or additionalProperties. Cannot determine object structure.");
            }
            return "object";
        }

        /// <summary>
        /// Registers an object definition whose Properties and RequiredProperties start empty; the
        /// schema passed in is stored only as the registration source.
        /// </summary>
        private void CreateObjectTypeFromSchema(string name, OpenApiSchema schema) {
            SchemaDefinition objectType =
                        new SchemaDefinition {
                Name = IdentifierNaming.ToTypeName(
                            name),
                OriginalSchemaName = name
            };
            objectType.SetKind(SchemaKind.Object);
            ObjectSchema objectInfo =
                        new ObjectSchema();
            objectInfo.Properties = new Dictionary<string, PropertyDefinition> {
            };
            objectInfo.RequiredProperties = new List<string> {
            };
            objectInfo.AdditionalPropertiesAllowed = false;
            objectType.SetData(objectInfo);
            this.typeRegistry.AddWithSource(name, objectType, schema);
        }
    }
}
