/*
 * Turns object-kind OpenAPI schemas into SchemaDefinition entries in the GenerationOptions
 * registry, and along the way registers the array, union and inline object types that their
 * properties need. Process ignores a schema with oneOf or anyOf members and any schema the
 * classifier does not call an object. For the rest it builds an ObjectSchema, either directly or
 * by merging allOf members. ExtractProperties, ExtractPropertyTypeName, BuildArrayDefinition,
 * ProcessUnion, GetUnionMemberTypeName and RegisterInlineObject call one another recursively, so
 * one top-level schema can register many derived types. The registry is the only shared state.
 * Several helpers query it with Get first and treat a KeyNotFoundException as absent, so a derived
 * name that is already registered is reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen;

internal class SchemaTypeConverter : IObjectTypeExtractor
{
    /// <summary>
    /// Receives every definition built here and is also queried to see whether a derived name
    /// already exists.
    /// </summary>
    readonly GenerationOptions _typeRegistry;
    readonly ISchemaClassifier _typeKindDetermination;
    readonly SchemaHelper _schemaUtility;
    /// <summary>
    /// All three collaborators are required; a null one fails at construction instead of during the
    /// first Process call.
    /// </summary>
    public SchemaTypeConverter(GenerationOptions typeRegistry, ISchemaClassifier typeKindDetermination, SchemaHelper schemaUtility)
    {
        _typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
        _typeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
        _schemaUtility = schemaUtility ?? throw new ArgumentNullException(nameof(schemaUtility));
    }
    public void Process(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        // A schema with any oneOf or anyOf member produces nothing here, even when it is an
        // object.
        if ((schema.OneOf?.Count > 0) || (schema.AnyOf?.Count > 0))
        {
            return;
        }
        if (_typeKindDetermination.ResolveKind(schema) != SchemaKind.Object)
        {
            return;
        }
        // Only allOf can make this true at this point, because oneOf and anyOf were rejected
        // above.
        if (HasComposition(schema))
        {
            ProcessComposedObject(originalKey, schema);
        }
        else
        {
            ProcessSimpleObject(originalKey, schema);
        }
    }
    /// <summary>
    /// Keys under #/components/schemas/ (webhooks_ ones included) are named from the key itself.
    /// Only other keys fall back on Title, which is first turned into a component path. For
    /// example, an inline key with Title "Pet" is named ToTypeName("#/components/schemas/Pet").
    /// Without a Title the key is used.
    /// </summary>
    string GetTypeName(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if (originalKey.StartsWith("#/components/schemas/webhooks_"))
        {
            return IdentifierNaming.ToTypeName(originalKey);
        }
        if (originalKey.StartsWith("#/components/schemas/"))
        {
            return IdentifierNaming.ToTypeName(originalKey);
        }
        if (string.IsNullOrEmpty(schema.Title))
        {
            return IdentifierNaming.ToTypeName(originalKey);
        }
        return IdentifierNaming.ToTypeName("#/components/schemas/" + schema.Title);
    }
    void ProcessSimpleObject(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        // Registers a plain object under originalKey. Property flags come from x-expandableFields,
        // and type lookups for properties may register derived types under typeName.
        var typeName = GetTypeName(originalKey, schema);
        var expandableFields = GetExpandableFields(schema);
        // The Required names are copied into a new list; a schema with no Required list gives an
        // empty list, not null.
        var basicMetadata = new ObjectSchema { ColumnFormats = ExtractProperties(schema, typeName, expandableFields), HiddenColumns = schema.Required?.ToList() ?? [] };
        basicMetadata.SetIsPublished(GetAdditionalPropertiesAllowed(schema));
        basicMetadata.SetCategory(GetAdditionalPropertiesType(schema));
        basicMetadata.SetPageSize(schema.MinProperties);
        basicMetadata.SetRowCount(schema.MaxProperties);
        basicMetadata.SetTag(ConvertDefault(schema.Default));
        basicMetadata.SetIsFrozen(schema.Nullable);
        basicMetadata.SetThreshold(ExtractDiscriminator(schema));
        var objectMetadata = basicMetadata;
        var typeInfo = new SchemaDefinition { SourceName = typeName, DisplayName = originalKey };
        typeInfo.SetKind(SchemaKind.Object);
        typeInfo.SetObjectType(objectMetadata);
        var typeDefinition = typeInfo;
        // The registry key is the raw originalKey, while SourceName holds the converted type name.
        _typeRegistry.AddWithSource(originalKey, typeDefinition, schema);
    }
    /// <summary>
    /// Flattens an allOf into one object. The schema's own properties come first, then properties
    /// of inline allOf members whose names are not present yet, so an own property beats an inline
    /// one and the earlier inline member beats a later one. For example, own {id} with allOf [$ref
    /// Base, {id, name}] gives properties id (own) and name, and ColumnOrder holds the Base
    /// reference string.
    /// </summary>
    void ProcessComposedObject(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        CollectContainedSchemas(schema);
        var typeName = GetTypeName(originalKey, schema);
        var expandableFields = GetExpandableFields(schema);
        var properties = ExtractProperties(schema, typeName, expandableFields);
        var allOfTypes = new List<string>();
        if (schema.AllOf?.Count > 0)
        {
            foreach (var allOfSchema in schema.AllOf)
            {
                if (allOfSchema.Reference != null)
                {
                    // ReferenceV3 is preferred; BuildReference from the reference type and id is
                    // only the fallback when it is null.
                    var allOfType = allOfSchema.Reference.ReferenceV3 ?? _schemaUtility.BuildReference(allOfSchema.Reference.Type, allOfSchema.Reference.Id);
                    allOfTypes.Add(allOfType);
                }
                else if (allOfSchema.Properties != null)
                {
                    // Inline members are read with the outer typeName as parent, so names derived
                    // from their properties hang off the composed type.
                    var inlineProperties = ExtractProperties(allOfSchema, typeName, expandableFields);
                    foreach (var inlineProperty in inlineProperties)
                    {
                        if (!properties.ContainsKey(inlineProperty.Key))
                        {
                            properties[inlineProperty.Key] = inlineProperty.Value;
                        }
                    }
                }
            }
        }
        var basicMetadata = new ObjectSchema { ColumnFormats = properties, HiddenColumns = schema.Required?.ToList() ?? [], ColumnOrder = allOfTypes };
        basicMetadata.SetIsPublished(GetAdditionalPropertiesAllowed(schema));
        basicMetadata.SetCategory(GetAdditionalPropertiesType(schema));
        basicMetadata.SetPageSize(schema.MinProperties);
        basicMetadata.SetRowCount(schema.MaxProperties);
        basicMetadata.SetTag(ConvertDefault(schema.Default));
        basicMetadata.SetIsFrozen(schema.Nullable);
        basicMetadata.SetThreshold(ExtractDiscriminator(schema));
        var objectMetadata = basicMetadata;
        var typeInfo = new SchemaDefinition { SourceName = typeName, DisplayName = originalKey };
        typeInfo.SetKind(SchemaKind.Object);
        typeInfo.SetObjectType(objectMetadata);
        var typeDefinition = typeInfo;
        _typeRegistry.AddWithSource(originalKey, typeDefinition, schema);
    }
    bool HasComposition(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        return (schema.AllOf?.Count > 0) || (schema.OneOf?.Count > 0) || (schema.AnyOf?.Count > 0);
    }
    /// <summary>
    /// Builds the Array definition for the schema named originalKey but does not register it; the
    /// caller does. The element type is chosen as follows. A nested array gets a companion type
    /// originalKey + "_Inner", recursing once per level. An object item holding only
    /// additionalProperties gives "dictionary". Anything else takes the ExtractPropertyTypeName
    /// result. For example, key "X" for an array of arrays of string registers "X_Inner" with
    /// element "string" and returns X with element "X_Inner".
    /// </summary>
    SchemaDefinition BuildArrayDefinition(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        string elementType;
        if (schema.Items?.Type == "array")
        {
            var innerArrayType = originalKey + "_Inner";
            // The inner definition is built before the existence check, so its own nested
            // registrations happen even when "_Inner" already exists.
            var innerArrayTypeDef = BuildArrayDefinition(innerArrayType, schema.Items);
            try
            {
                // Get serves only as an existence test; an existing entry is kept and the freshly
                // built definition is dropped.
                _typeRegistry.Get(innerArrayType);
            }
            catch (KeyNotFoundException)
            {
                _typeRegistry.AddWithSource(innerArrayType, innerArrayTypeDef, schema.Items);
            }
            elementType = innerArrayType;
        }
        else if (schema.Items?.Type == "object" &&
                 schema.Items.AdditionalProperties != null &&
                 (schema.Items.Properties == null || schema.Items.Properties.Count == 0))
        {
            elementType = "dictionary";
        }
        else
        {
            // Inline object items resolve to "object" instead of a registered type. A null Items
            // ends in the ArgumentException of ExtractPropertyTypeName.
            elementType = ExtractPropertyTypeName(schema.Items, originalKey + "Item", originalKey, true);
        }
        var typeInfo = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(originalKey), DisplayName = originalKey };
        typeInfo.SetKind(SchemaKind.Array);
        var arrayInfo = new ArrayConstraints();
        arrayInfo.SetCode(elementType);
        // Only the dictionary case gets a value type. For example, items {type: object,
        // additionalProperties: {type: integer}} give Code "dictionary" and Format "integer".
        arrayInfo.SetFormat(schema.Items?.AdditionalProperties != null && elementType == "dictionary" ? ExtractPropertyTypeName(schema.Items.AdditionalProperties, originalKey + "DictValue", originalKey) : null);
        arrayInfo.SetIsActive(schema.Nullable);
        arrayInfo.SetSortOrder(schema.MinItems);
        arrayInfo.SetWidth(schema.MaxItems);
        arrayInfo.SetIsVisible(schema.UniqueItems);
        typeInfo.SetArrayType(arrayInfo);
        return typeInfo;
    }
    /// <summary>
    /// Builds one PropertyDefinition per entry of source.Properties, keyed by property name; null
    /// Properties give an empty dictionary. Array properties set IsEnabled and put the element type
    /// in Description, and other properties put their type in Title. Dictionary-shaped properties
    /// then set IsLocked and keep their value type in Notes. Type lookups may register derived
    /// types named from parentTypeName and the property name.
    /// </summary>
    Dictionary<string, PropertyDefinition> ExtractProperties(Microsoft.OpenApi.Models.OpenApiSchema source, string? parentTypeName = null, HashSet<string>? expandableFields = null)
    {
        var propertyDict = new Dictionary<string, PropertyDefinition>();
        if (source.Properties == null)
        {
            return propertyDict;
        }
        foreach (var kvp in source.Properties)
        {
            var name = kvp.Key;
            var schema = kvp.Value;
            // Whether a property is required comes from the parent's Required list, not from the
            // property schema.
            var isRequired = source.Required?.Contains(name) ?? false;
            var isExpandable = expandableFields?.Contains(name) ?? false;
            var propDef = new PropertyDefinition();
            propDef.SetIsActive(isRequired);
            propDef.SetIsVisible(schema.Nullable);
            propDef.SetIsDefault(isExpandable);
            propDef.SetPayload(ConvertDefault(schema.Default));
            propDef.SetCode(schema.Description);
            propDef.SetLabel(schema.Format);
            // Only inline arrays take this branch; a $ref property, even to an array, goes to the
            // else branch and keeps the reference string in Title.
            if (schema.Type == "array" && schema.Reference == null)
            {
                propDef.SetIsEnabled(true);
                propDef.SetTitle(null);
                if (schema.Items != null)
                {
                    // For array-of-array items this call already registers a type. For example,
                    // with parent "Pet" and property "grid" it registers "Pet_gridItem_ArrayType",
                    // while the branch below registers "Pet_grid_NestedArray" and uses that as the
                    // Description.
                    var itemTypeName = ExtractPropertyTypeName(schema.Items, name + "Item", parentTypeName, true);
                    if (schema.Items != null && schema.Items.Type == "array")
                    {
                        // With a null parentTypeName the name starts with the underscore.
                        var nestedArrayTypeName = parentTypeName + "_" + name + "_NestedArray";
                        var nestedArrayTypeDef = BuildArrayDefinition(nestedArrayTypeName, schema.Items);
                        try
                        {
                            _typeRegistry.Get(nestedArrayTypeName);
                        }
                        catch (KeyNotFoundException)
                        {
                            _typeRegistry.AddWithSource(nestedArrayTypeName, nestedArrayTypeDef, schema.Items);
                        }
                        propDef.SetDescription(nestedArrayTypeName);
                    }
                    else if (itemTypeName == "array")
                    {
                        propDef.SetDescription("object");
                    }
                    else if (string.IsNullOrEmpty(itemTypeName))
                    {
                        propDef.SetDescription("object");
                    }
                    else if (itemTypeName == "dictionary" && schema.Items != null && schema.Items.Type == "object" && schema.Items.AdditionalProperties != null)
                    {
                        propDef.SetNotes(ExtractPropertyTypeName(schema.Items.AdditionalProperties, name + "Value", parentTypeName));
                        propDef.SetDescription("dictionary");
                    }
                    else
                    {
                        propDef.SetDescription(itemTypeName);
                    }
                }
                else
                {
                    // An array with no items schema falls back to the generic "object" element.
                    propDef.SetDescription("object");
                }
                if (string.IsNullOrEmpty(propDef.GetDescription()))
                {
                    propDef.SetDescription("object");
                }
            }
            else
            {
                // A non-array property must resolve to a non-empty type name; an empty one aborts
                // the whole extraction with an error naming the property and its parent.
                var itemType = ExtractPropertyTypeName(schema, name, parentTypeName);
                propDef.SetTitle(itemType);
                if (string.IsNullOrEmpty(propDef.GetTitle()))
                {
                    throw new InvalidOperationException($"Property '{name}' in '{parentTypeName}' has null/empty TypeName. Could not determine property type from schema.");
                }
                propDef.SetIsEnabled(false);
                propDef.SetDescription(null);
                // A $ref to an array schema keeps its reference in Title but is still flagged with
                // SetIsEnabled(true), like inline arrays.
                if (schema.Reference != null && schema.Type == "array")
                {
                    propDef.SetIsEnabled(true);
                }
            }
            // This covers an inline map-only object: additionalProperties set, no properties and
            // no $ref. Title, which the branch above set to "dictionary", is cleared, and the
            // value type goes to Notes. For example, {type: object, additionalProperties: {type:
            // integer}} gives IsLocked true, Title null and Notes "integer".
            if (schema.Type == "object" && schema.AdditionalProperties != null && schema.Properties == null && schema.Reference == null)
            {
                propDef.SetIsLocked(true);
                propDef.SetTitle(null);
                propDef.SetNotes(ExtractPropertyTypeName(schema.AdditionalProperties, name + "Value", parentTypeName));
            }
            else if (propDef.GetTitle() == "dictionary")
            {
                propDef.SetIsLocked(true);
                if (schema.AdditionalProperties != null)
                {
                    propDef.SetNotes(ExtractPropertyTypeName(schema.AdditionalProperties, name + "Value", parentTypeName));
                }
                else if (schema.AllOf?.Count > 0)
                {
                    foreach (var subSchema in schema.AllOf)
                    {
                        if (subSchema.AdditionalProperties != null)
                        {
                            propDef.SetNotes(ExtractPropertyTypeName(subSchema.AdditionalProperties, name + "Value", parentTypeName));
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(propDef.GetNotes()))
                    {
                        propDef.SetNotes("object");
                    }
                }
                else
                {
                    propDef.SetNotes("object");
                }
            }
            else
            {
                propDef.SetIsLocked(false);
                propDef.SetNotes(null);
            }
            propertyDict[name] = propDef;
        }
        return propertyDict;
    }
    /// <summary>
    /// Resolves a property schema to a type name, trying in order: $ref string, union name, allOf
    /// result, registered array name, "dictionary", "object" or a registered inline object, the
    /// plain Type, and "object" for an empty schema. Anything else throws. propertyName and
    /// parentTypeName only feed derived names and error messages; isArrayItem only stops inline
    /// objects from being registered.
    /// </summary>
    string ExtractPropertyTypeName(Microsoft.OpenApi.Models.OpenApiSchema propertySchema, string? propertyName = null, string? parentTypeName = null, bool isArrayItem = false)
    {
        if (propertySchema == null)
        {
            throw new ArgumentException("Property schema cannot be null when extracting property type name");
        }
        if (propertySchema.Reference != null)
        {
            return propertySchema.Reference.ReferenceV3 ?? _schemaUtility.BuildReference(propertySchema.Reference.Type, propertySchema.Reference.Id);
        }
        // oneOf and anyOf are checked before allOf, so a schema carrying both kinds is treated as
        // a union.
        if ((propertySchema.OneOf?.Count > 0) || (propertySchema.AnyOf?.Count > 0))
        {
            return ProcessUnion(propertySchema, propertyName, parentTypeName);
        }
        if (propertySchema.AllOf?.Count > 0)
        {
            // A lone referenced allOf member resolves straight to that reference.
            if (propertySchema.AllOf.Count == 1 && propertySchema.AllOf[0].Reference != null)
            {
                return propertySchema.AllOf[0].Reference.ReferenceV3 ?? _schemaUtility.BuildReference(propertySchema.AllOf[0].Reference.Type, propertySchema.AllOf[0].Reference.Id);
            }
            if (_typeKindDetermination.ResolveKind(propertySchema) == SchemaKind.Union)
            {
                return ProcessUnion(propertySchema, propertyName, parentTypeName);
            }
            // Each member is resolved in turn, and its registrations happen even if its name is
            // not chosen. The first member with a specific name wins. The fallback keeps the first
            // non-empty result of any kind, which is used only if every member gave "dictionary"
            // or "object". For example, allOf [{type: object, additionalProperties: {...}}, $ref
            // Base] stores "dictionary" as the fallback and then returns the Base reference.
            string? firstNonDictOrObjectType = null;
            foreach (var subSchema in propertySchema.AllOf)
            {
                var subSchemaType = ExtractPropertyTypeName(subSchema, propertyName, parentTypeName, isArrayItem);
                if (!string.IsNullOrEmpty(subSchemaType) && firstNonDictOrObjectType == null)
                {
                    firstNonDictOrObjectType = subSchemaType;
                }
                if (!string.IsNullOrEmpty(subSchemaType) &&
                    subSchemaType != "dictionary" &&
                    subSchemaType != "object")
                {
                    return subSchemaType;
                }
            }
            if (!string.IsNullOrEmpty(firstNonDictOrObjectType))
            {
                return firstNonDictOrObjectType;
            }
            throw new InvalidOperationException($"No type found for allOf property '{propertyName}' in '{parentTypeName}'. AllOf composition did not produce a valid type.");
        }
        if (propertySchema.Type == "array")
        {
            // The name joins parent and property with defaults. Parent "Pet" with property "tags"
            // gives "Pet_tags_ArrayType", and with neither given the name is
            // "inline_array_ArrayType". An existing entry under that name is returned without
            // rebuilding.
            var arrayTypeName = (parentTypeName ?? "inline") + "_" + (propertyName ?? "array") + "_ArrayType";
            try
            {
                _typeRegistry.Get(arrayTypeName);
                return arrayTypeName;
            }
            catch (KeyNotFoundException)
            {
                var arrayTypeInfo = BuildArrayDefinition(arrayTypeName, propertySchema);
                _typeRegistry.AddWithSource(arrayTypeName, arrayTypeInfo, propertySchema);
                return arrayTypeName;
            }
        }
        if (propertySchema.Type == "object" || propertySchema.Properties?.Count > 0)
        {
            // An object with additionalProperties and no properties returns the marker
            // "dictionary" instead of a registered type.
            if (propertySchema.AdditionalProperties != null && (propertySchema.Properties == null || propertySchema.Properties.Count == 0))
            {
                return "dictionary";
            }
            // Inline objects used as array items resolve to plain "object" and get no generated
            // type.
            if (isArrayItem)
            {
                return "object";
            }
            // An inline object whose generated name is already registered resolves to that earlier
            // registration.
            var inlineTypeName = GenerateInlineTypeName(propertySchema, propertyName);
            RegisterInlineObject(inlineTypeName, propertySchema);
            return inlineTypeName;
        }
        // Any remaining declared type, such as string, integer, boolean or number, is returned
        // exactly as written.
        if (!string.IsNullOrEmpty(propertySchema.Type))
        {
            return propertySchema.Type;
        }
        // Only a schema with nothing at all set resolves to "object"; a typeless schema with items
        // or additionalProperties reaches the exception below.
        if (propertySchema.Type == null && propertySchema.Reference == null &&
            (propertySchema.Properties == null || propertySchema.Properties.Count == 0) &&
            (propertySchema.OneOf == null || propertySchema.OneOf.Count == 0) &&
            (propertySchema.AnyOf == null || propertySchema.AnyOf.Count == 0) &&
            (propertySchema.AllOf == null || propertySchema.AllOf.Count == 0) &&
            propertySchema.Items == null && propertySchema.AdditionalProperties == null)
        {
            return "object";
        }
        throw new InvalidOperationException($"Cannot extract property type for '{propertyName}' in '{parentTypeName}'. Unexpected schema structure that doesn't match any known patterns.");
    }
    /// <summary>
    /// Returns the name for a oneOf, anyOf or allOf schema, checked in that order. A one-member
    /// oneOf or anyOf collapses to its member's name. A two-member one that pairs a $ref with a
    /// bare {type: object} collapses to the reference. Otherwise a Union definition is registered
    /// under the GenerateUnionTypeName name, or the existing one is reused.
    /// </summary>
    string ProcessUnion(Microsoft.OpenApi.Models.OpenApiSchema unionSchema, string? propertyContext = null, string? parentTypeName = null)
    {
        UnionKind unionKind;
        IList<Microsoft.OpenApi.Models.OpenApiSchema> compositionSchemas;
        if (unionSchema.OneOf?.Count > 0)
        {
            unionKind = UnionKind.OneOf;
            compositionSchemas = unionSchema.OneOf;
        }
        else if (unionSchema.AnyOf?.Count > 0)
        {
            unionKind = UnionKind.AnyOf;
            compositionSchemas = unionSchema.AnyOf;
        }
        else if (unionSchema.AllOf?.Count > 0)
        {
            unionKind = UnionKind.AllOf;
            compositionSchemas = unionSchema.AllOf;
        }
        else
        {
            throw new NotSupportedException("Union schema must have OneOf, AnyOf, or AllOf composition");
        }
        if ((unionKind == UnionKind.OneOf || unionKind == UnionKind.AnyOf) && compositionSchemas.Count == 1)
        {
            var soleMemberSchema = compositionSchemas[0];
            return GetUnionMemberTypeName(soleMemberSchema);
        }
        // For example, anyOf [$ref Pet, {type: object}] returns the Pet reference string. An
        // object member with additionalProperties or properties does not count as the bare object.
        if ((unionKind == UnionKind.AnyOf || unionKind == UnionKind.OneOf) && compositionSchemas.Count == 2)
        {
            Microsoft.OpenApi.Models.OpenApiSchema? referenceSchema = null;
            bool hasInlineObject = false;
            foreach (var memberSchema in compositionSchemas)
            {
                if (memberSchema.Reference != null)
                {
                    // When both members are references the later one is kept, but without a bare
                    // object member no collapse happens.
                    referenceSchema = memberSchema;
                }
                else if (memberSchema.Type == "object")
                {
                    if (memberSchema.Properties == null || memberSchema.Properties.Count == 0)
                    {
                        if (memberSchema.AdditionalProperties == null)
                        {
                            hasInlineObject = true;
                        }
                    }
                }
            }
            if (referenceSchema != null && hasInlineObject)
            {
                return referenceSchema.Reference.ReferenceV3 ?? _schemaUtility.BuildReference(referenceSchema.Reference.Type, referenceSchema.Reference.Id);
            }
        }
        // The name is chosen first; if it is already registered the method returns before the
        // member loop below runs.
        var typeName = GenerateUnionTypeName(unionSchema, propertyContext, parentTypeName);
        try
        {
            _typeRegistry.Get(typeName);
            return typeName;
        }
        catch (KeyNotFoundException)
        {
        }
        var membersBase = new List<string>();
        foreach (var memberSchema in compositionSchemas)
        {
            // Members may register inline arrays, inline objects or nested unions; members
            // resolving to an empty name are left out of the list.
            var memberTypeName = GetUnionMemberTypeName(memberSchema);
            if (!string.IsNullOrEmpty(memberTypeName))
            {
                membersBase.Add(memberTypeName);
            }
        }
        var typeMetadata = new CompositionSchema();
        typeMetadata.SetEntries(membersBase);
        typeMetadata.SetEntries(new List<SchemaDefinition>());
        typeMetadata.SetLayout(unionKind);
        typeMetadata.SetIsClosed(unionSchema.Nullable);
        typeMetadata.Caption = unionSchema.Description;
        typeMetadata.Extra = ConvertDefault(unionSchema.Default)?.ToString();
        var result = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(typeName), DisplayName = typeName };
        result.SetKind(SchemaKind.Union);
        result.SetComposition(typeMetadata);
        // The owner is the parent type passed in; nested members arrive with null.
        result.SetOwnerScriptName(parentTypeName);
        var finalResult = result;
        _typeRegistry.AddWithSource(typeName, finalResult, unionSchema);
        return typeName;
    }
    /// <summary>
    /// The property context takes precedence: a context "status" under oneOf gives the PascalCase
    /// form of "status" followed by "OneOf". Without a context, two members give
    /// "&lt;A&gt;Or&lt;B&gt;", more than two give the kind plus the first member's name, and none
    /// gives the kind plus "Type". Member names are resolved, registering their types, even when
    /// the context decides the name.
    /// </summary>
    string GenerateUnionTypeName(Microsoft.OpenApi.Models.OpenApiSchema unionSchema, string? propertyContext = null, string? parentTypeName = null)
    {
        var memberNames = new List<string>();
        IList<Microsoft.OpenApi.Models.OpenApiSchema>? compositionSchemas = null;
        string compositionType = "";
        if (unionSchema.OneOf?.Count > 0)
        {
            compositionSchemas = unionSchema.OneOf;
            compositionType = "OneOf";
        }
        else if (unionSchema.AnyOf?.Count > 0)
        {
            compositionSchemas = unionSchema.AnyOf;
            compositionType = "AnyOf";
        }
        else if (unionSchema.AllOf?.Count > 0)
        {
            compositionSchemas = unionSchema.AllOf;
            compositionType = "AllOf";
        }
        if (compositionSchemas != null)
        {
            foreach (var schema in compositionSchemas)
            {
                var memberTypeName = GetUnionMemberTypeName(schema);
                if (!string.IsNullOrEmpty(memberTypeName))
                {
                    var memberIdentifier = _schemaUtility.ToPascalCase(memberTypeName);
                    memberNames.Add(memberIdentifier);
                }
            }
        }
        if (!string.IsNullOrEmpty(propertyContext))
        {
            return _schemaUtility.ToPascalCase(propertyContext) + compositionType;
        }
        if (memberNames.Count == 2)
        {
            return memberNames[0] + "Or" + memberNames[1];
        }
        if (memberNames.Count > 2)
        {
            return compositionType + memberNames[0];
        }
        return compositionType + "Type";
    }
    /// <summary>
    /// Builds $ref names from Reference.Id as "#/components/schemas/&lt;Id&gt;" instead of
    /// ReferenceV3, and lets only the four JSON primitive types through as written. Other shapes
    /// register inline types under fixed context names.
    /// </summary>
    string GetUnionMemberTypeName(Microsoft.OpenApi.Models.OpenApiSchema memberSchema)
    {
        if (memberSchema.Reference != null)
        {
            var referenceName = memberSchema.Reference.Id;
            if (!string.IsNullOrEmpty(referenceName))
            {
                return "#/components/schemas/" + referenceName;
            }
        }
        // A type outside the four primitives skips this check. For example, a member {type:
        // "null"} matches nothing below and resolves to "any".
        if (!string.IsNullOrEmpty(memberSchema.Type) && IsPrimitiveType(memberSchema.Type))
        {
            return memberSchema.Type;
        }
        if (memberSchema.Type == "array" && memberSchema.Items != null)
        {
            // The name depends only on the fixed context "InlineMember", so every inline array
            // member gets the same array type name.
            var inlineArrayTypeName = GenerateArrayTypeName(memberSchema, "InlineMember");
            RegisterInlineArray(inlineArrayTypeName, memberSchema);
            return inlineArrayTypeName;
        }
        if (memberSchema.Type == "object" || memberSchema.Properties?.Count > 0)
        {
            // For example, a member with id and name properties is named "UnionMemberEntity";
            // RegisterInlineObject keeps the first registration under that name.
            var inlineTypeName = GenerateInlineTypeName(memberSchema, "UnionMember");
            RegisterInlineObject(inlineTypeName, memberSchema);
            return inlineTypeName;
        }
        if (memberSchema.OneOf?.Count > 0 || memberSchema.AnyOf?.Count > 0 || memberSchema.AllOf?.Count > 0)
        {
            // Nested unions always get the context "NestedMember" and no parent, so nested unions
            // of the same kind share one name and the first registration is reused.
            return ProcessUnion(memberSchema, "NestedMember", null);
        }
        // A member with no type, reference, properties or composition, such as {} or one with only
        // a description, resolves to "object"; anything else unmatched becomes "any".
        if (memberSchema != null && memberSchema.Type == null && memberSchema.Reference == null &&
            memberSchema.Properties == null && memberSchema.OneOf == null && memberSchema.AnyOf == null && memberSchema.AllOf == null)
        {
            return "object";
        }
        return "any";
    }
    bool IsPrimitiveType(string typeName)
    {
        return typeName == "string" || typeName == "number" || typeName == "integer" || typeName == "boolean";
    }
    /// <summary>
    /// Gathers a name for each allOf, then oneOf, then anyOf member. A reference gives its Id, a
    /// typed member gives its Type, and an untyped empty member gives "object"; null or empty names
    /// are skipped.
    /// </summary>
    List<string> CollectContainedSchemas(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        var containedSchemas = new List<string>();
        if (schema.AllOf?.Count > 0)
        {
            foreach (var allOfSchema in schema.AllOf)
            {
                var result = GetContainedSchemaName(allOfSchema);
                if (!string.IsNullOrEmpty(result))
                {
                    containedSchemas.Add(result);
                }
            }
        }
        if (schema.OneOf?.Count > 0)
        {
            foreach (var oneOfSchema in schema.OneOf)
            {
                var result = GetContainedSchemaName(oneOfSchema);
                if (!string.IsNullOrEmpty(result))
                {
                    containedSchemas.Add(result);
                }
            }
        }
        if (schema.AnyOf?.Count > 0)
        {
            foreach (var anyOfSchema in schema.AnyOf)
            {
                var result = GetContainedSchemaName(anyOfSchema);
                if (!string.IsNullOrEmpty(result))
                {
                    containedSchemas.Add(result);
                }
            }
        }
        return containedSchemas;
    }
    string? GetContainedSchemaName(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if (schema == null)
        {
            return null;
        }
        if (schema.Reference != null)
        {
            return schema.Reference.Id;
        }
        if (!string.IsNullOrEmpty(schema.Type))
        {
            if (schema.Type == "object")
            {
                if (schema.Properties == null || schema.Properties.Count == 0)
                {
                    if (schema.AdditionalProperties == null)
                    {
                        return "object";
                    }
                }
            }
            return schema.Type;
        }
        if (schema != null && schema.Type == null && schema.Reference == null &&
            schema.Properties == null && schema.OneOf == null && schema.AnyOf == null && schema.AllOf == null)
        {
            return "object";
        }
        return "any";
    }
    /// <summary>
    /// A schema-valued additionalProperties counts as allowed; without one, the boolean
    /// AdditionalPropertiesAllowed flag decides.
    /// </summary>
    bool? GetAdditionalPropertiesAllowed(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if (schema.AdditionalProperties == null)
        {
            return schema.AdditionalPropertiesAllowed;
        }
        else
        {
            return true;
        }
    }
    /// <summary>
    /// Returns null when additional properties are disallowed, "object" when they are allowed
    /// without a schema, and otherwise the value schema's type name. That lookup has no property or
    /// parent name, so derived types get default names such as "inline_array_ArrayType" or an
    /// "Inline…" object name.
    /// </summary>
    string? GetAdditionalPropertiesType(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if (!schema.AdditionalPropertiesAllowed)
        {
            return null;
        }
        if (schema.AdditionalProperties == null && schema.AdditionalPropertiesAllowed)
        {
            return "object";
        }
        if (schema.AdditionalProperties != null)
        {
            return ExtractPropertyTypeName(schema.AdditionalProperties);
        }
        return null;
    }
    /// <summary>
    /// Object defaults are kept as the OpenApiObject itself, primitives become the text of their
    /// value, and every other default, arrays included, is reduced to its ToString() text.
    /// </summary>
    object? ConvertDefault(Microsoft.OpenApi.Any.IOpenApiAny? defaultAny)
    {
        if (defaultAny == null)
        {
            return null;
        }
        if (defaultAny is Microsoft.OpenApi.Any.OpenApiObject defaultObject)
        {
            return defaultObject;
        }
        if (defaultAny is Microsoft.OpenApi.Any.IOpenApiPrimitive)
        {
            // Reads the Value property by reflection, so a primitive default's value becomes its
            // text; for example, an integer default of 5 becomes "5". A missing or null Value
            // gives null.
            return defaultAny.GetType().GetProperty("Value")?.GetValue(defaultAny)?.ToString();
        }
        return defaultAny?.ToString();
    }
    /// <summary>
    /// Only the context matters: none gives "InlineArray", and otherwise the PascalCase context is
    /// followed by "Array".
    /// </summary>
    string GenerateArrayTypeName(Microsoft.OpenApi.Models.OpenApiSchema _, string? propertyContext = null)
    {
        if (string.IsNullOrEmpty(propertyContext))
        {
            return "InlineArray";
        }
        var propertyPart = _schemaUtility.ToPascalCase(propertyContext);
        return propertyPart + "Array";
    }
    /// <summary>
    /// Has no registry check of its own, and it records the default with SetDefaultValue. The
    /// element type is resolved with no property or parent names, so inline object items are
    /// registered under context-less "Inline…" names.
    /// </summary>
    void RegisterInlineArray(string arrayTypeName, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        string elementType;
        if (schema.Items != null)
        {
            elementType = ExtractPropertyTypeName(schema.Items);
        }
        else
        {
            // An array without an items schema cannot be typed and aborts with an error naming the
            // array type.
            throw new InvalidOperationException($"Array type '{arrayTypeName}' has no items schema. Cannot determine array element type.");
        }
        var arrayTypeDef = new ArrayConstraints();
        arrayTypeDef.SetCode(elementType);
        arrayTypeDef.SetIsActive(schema.Nullable);
        arrayTypeDef.SetSortOrder(schema.MinItems);
        arrayTypeDef.SetWidth(schema.MaxItems);
        arrayTypeDef.SetIsVisible(schema.UniqueItems);
        arrayTypeDef.SetDefaultValue(ConvertDefault(schema.Default));
        var arrayDeclaration = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(arrayTypeName), DisplayName = arrayTypeName };
        arrayDeclaration.SetKind(SchemaKind.Array);
        arrayDeclaration.SetArrayType(arrayTypeDef);
        var finalResult = arrayDeclaration;
        _typeRegistry.AddWithSource(arrayTypeName, finalResult, schema);
    }
    /// <summary>
    /// Copies the discriminator property name into Summary and each mapping entry into the
    /// extensions dictionary. A null mapping leaves that dictionary empty, and a schema without a
    /// discriminator gives null.
    /// </summary>
    DiscriminatorInfo? ExtractDiscriminator(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        if (schema.Discriminator == null)
        {
            return null;
        }
        var info = new DiscriminatorInfo { Summary = schema.Discriminator.PropertyName };
        info.SetExtensions(new Dictionary<string, string>());
        if (schema.Discriminator.Mapping != null)
        {
            foreach (var mapping in schema.Discriminator.Mapping)
            {
                info.GetExtensions()[mapping.Key] = mapping.Value;
            }
        }
        return info;
    }
    /// <summary>
    /// Only an array value of the x-expandableFields extension counts, and only its string entries
    /// are kept. A missing extension, a non-array value or non-string entries add nothing.
    /// </summary>
    HashSet<string> GetExpandableFields(Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        var expandableFields = new HashSet<string>();
        if (schema.Extensions?.ContainsKey("x-expandableFields") == true)
        {
            if (schema.Extensions["x-expandableFields"] is Microsoft.OpenApi.Any.OpenApiArray expandableFieldsArray)
            {
                foreach (var item in expandableFieldsArray)
                {
                    if (item is Microsoft.OpenApi.Any.OpenApiString stringValue)
                    {
                        expandableFields.Add(stringValue.Value);
                    }
                }
            }
        }
        return expandableFields;
    }
    /// <summary>
    /// Rules are tried in order, and the context is used verbatim. A Title "Address" gives
    /// ToTypeName("#/components/schemas/Address"). With context "owner", additionalProperties give
    /// "ownerDictionary". Properties that include id and name give "ownerEntity", and properties
    /// that include error or message give "ownerError". Otherwise the first property, for example
    /// "street", gives "ownerWith" plus PascalCase "street", and no properties gives "ownerObject".
    /// </summary>
    string GenerateInlineTypeName(Microsoft.OpenApi.Models.OpenApiSchema schema, string? context = null)
    {
        if (!string.IsNullOrEmpty(schema.Title))
        {
            return IdentifierNaming.ToTypeName("#/components/schemas/" + schema.Title);
        }
        if (schema.AdditionalProperties != null)
        {
            if (schema.AdditionalProperties != null)
            {
                // The value type is resolved only so that its derived types get registered; the
                // returned name is not used.
                ExtractPropertyTypeName(schema.AdditionalProperties);
            }
            return (context ?? "Inline") + "Dictionary";
        }
        if (schema.Properties?.Count > 0)
        {
            if (schema.Properties.ContainsKey("id") && schema.Properties.ContainsKey("name"))
            {
                return (context ?? "Inline") + "Entity";
            }
            if (schema.Properties.ContainsKey("error") || schema.Properties.ContainsKey("message"))
            {
                return (context ?? "Inline") + "Error";
            }
            // The first property follows the enumeration order of the Properties dictionary.
            var firstProperty = schema.Properties.First();
            var propertyPart = _schemaUtility.ToPascalCase(firstProperty.Key);
            return (context ?? "Inline") + "With" + propertyPart;
        }
        return (context ?? "Inline") + "Object";
    }
    /// <summary>
    /// Registers an inline object once per name: an existing entry under typeName wins and the
    /// schema is not read again. Properties are extracted with typeName as parent and without
    /// expandable fields.
    /// </summary>
    void RegisterInlineObject(string typeName, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        try
        {
            _typeRegistry.Get(typeName);
            return;
        }
        catch (KeyNotFoundException)
        {
        }
        var basicMetadata = new ObjectSchema { ColumnFormats = ExtractProperties(schema, typeName), HiddenColumns = schema.Required?.ToList() ?? [] };
        basicMetadata.SetIsPublished(GetAdditionalPropertiesAllowed(schema));
        basicMetadata.SetCategory(GetAdditionalPropertiesType(schema));
        basicMetadata.SetPageSize(schema.MinProperties);
        basicMetadata.SetRowCount(schema.MaxProperties);
        basicMetadata.SetTag(ConvertDefault(schema.Default));
        basicMetadata.SetIsFrozen(schema.Nullable);
        basicMetadata.SetThreshold(ExtractDiscriminator(schema));
        var objectMetadata = basicMetadata;
        var typeInfo = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(typeName), DisplayName = typeName };
        typeInfo.SetKind(SchemaKind.Object);
        typeInfo.SetObjectType(objectMetadata);
        var typeDefinition = typeInfo;
        _typeRegistry.AddWithSource(typeName, typeDefinition, schema);
    }
}
