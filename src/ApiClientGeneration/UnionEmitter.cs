/*
 * Adds one dictionary-valued member with string keys to a schema writer, working out the value
 * type from the property's GetTertiary schema. AppendProperty tries its cases in a fixed order and
 * returns after the first that applies. The order is: notes text when no value schema exists, a
 * registered type, a union or alias from the store's two lookup tables, an array, a nested map, a
 * primitive, an unregistered union, an any schema, and finally a name from the reference resolver.
 * Names the store cannot place go through WriteResolvedValueType, which accepts a Type, a type
 * name or neither from the name resolver and falls back to object. Union and alias values are
 * written as a Record template with a placeholder rather than as a built type reference.
 */
using System;
using System.Linq;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration;

/// <summary>
/// Writes dictionary properties, resolving the value type from the property's schema
/// </summary>
internal class UnionEmitter : ObjectParameterWriter
{
    private readonly ContextStore _contextStore;
    private readonly TypeMapper _typeMapper;
    private readonly NameResolver _nameResolver;
    private readonly IReferenceResolver2 _referenceResolver;
    private readonly INullablePropertyHelper _nullablePropertyHelper;
    private readonly Definition _definition;

    public UnionEmitter(
        ContextStore contextStore,
        TypeMapper typeMapper,
        NameResolver nameResolver,
        IReferenceResolver2 referenceResolver,
        INullablePropertyHelper nullablePropertyHelper,
        Definition definition)
    {
        _contextStore = contextStore;
        _typeMapper = typeMapper;
        _nameResolver = nameResolver;
        _referenceResolver = referenceResolver;
        _nullablePropertyHelper = nullablePropertyHelper;
        _definition = definition;
    }

    public void AppendProperty(ISchemaWriter writer, string propertyName, string originalName, PropertyDefinition property, bool optional)
    {
        // The same definition object serves as both the array and the dictionary resolver; the
        // casts throw if it does not implement those interfaces.
        var arrayResolver = (IArrayResolver<Definition>)_definition;
        var dictionaryResolver = (IDictionaryResolver<Definition>)_definition;
        var valueSchema = property.GetTertiary();

        if (valueSchema == null)
        {
            // Without a value schema, the notes text is read as a type name; a name the mapper
            // cannot convert gives a string-to-object dictionary.
            if (!string.IsNullOrEmpty(property.GetNotes()))
            {
                Type valueType = _typeMapper.ConvertTypeName(property.GetNotes(), null);
                dictionaryResolver.ResolveDictionary(typeof(string), valueType ?? typeof(object), out CodeTypeReference notesDictionaryType);
                writer.AddMember(notesDictionaryType, propertyName, null, optional, null, null);
                return;
            }

            // No value schema and no notes is an error, so every later path can rely on
            // valueSchema being non-null.
            throw new InvalidOperationException("Dictionary property '" + originalName + "' has no value type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }

        // A registered display name wins before any kind check, so a registered union or array
        // uses the registered type.
        if (!string.IsNullOrEmpty(valueSchema.DisplayName) && _contextStore.typeByName.ContainsKey(valueSchema.DisplayName))
        {
            Builders.ITypeReference knownType = _contextStore.typeByName[valueSchema.DisplayName];
            _nullablePropertyHelper.AddDictionaryInstance(writer, propertyName, typeof(string), knownType, property.GetIsVisible(), optional, null);
            return;
        }

        // Unions and aliases are looked up in separate tables. Item1 holds the name, which the
        // model imports from the shared file that Item2 names.
        if (valueSchema.GetKind() == SchemaKind.Union && !string.IsNullOrEmpty(valueSchema.DisplayName) && _contextStore.unionMembersA.TryGetValue(valueSchema.DisplayName, out var valueUnion))
        {
            writer.AddMember(propertyName, "Record<string, $valueType>", w => w.AddPlaceholder("$valueType", valueUnion.Item1, valueUnion.Item2), null, optional, null, null);
            return;
        }

        if (valueSchema.GetKind() == SchemaKind.Alias && !string.IsNullOrEmpty(valueSchema.DisplayName) && _contextStore.unionMembersB.TryGetValue(valueSchema.DisplayName, out var valueAlias))
        {
            writer.AddMember(propertyName, "Record<string, $valueType>", w => w.AddPlaceholder("$valueType", valueAlias.Item1, valueAlias.Item2), null, optional, null, null);
            return;
        }

        if (valueSchema.GetKind() == SchemaKind.Array)
        {
            // Item type is chosen in this order: a registered display name, then a primitive
            // mapping, then a registered union, then the name resolver on the name from
            // GetArrayItemTypeName. Anything
            // unresolved becomes object, and missing item information gives an array of object.
            ArrayConstraints arrayConstraints = valueSchema.GetArrayType();
            ArrayReference arrayType;
            if (arrayConstraints?.GetOptions() != null)
            {
                SchemaDefinition items = arrayConstraints.GetOptions();
                if (!string.IsNullOrEmpty(items.DisplayName) && _contextStore.typeByName.ContainsKey(items.DisplayName))
                {
                    arrayResolver.CreateArray(_contextStore.typeByName[items.DisplayName], out arrayType);
                }
                else if (items.GetKind() == SchemaKind.Primitive)
                {
                    // A primitive item the mapper cannot convert gives an array of object.
                    arrayResolver.CreateArray(_typeMapper.ConvertSchemaType(items) ?? typeof(object), out arrayType);
                }
                else if (items.GetKind() == SchemaKind.Union && !string.IsNullOrEmpty(items.DisplayName) && _contextStore.unionMembersA.TryGetValue(items.DisplayName, out var union))
                {
                    // A union's array is written from its name, which the model imports from the
                    // union-types file.
                    writer.AddMember(propertyName, "Record<string, Array<$itemType>>", w => w.AddPlaceholder("$itemType", union.Item1, union.Item2), null, optional, null, null);
                    return;
                }
                else
                {
                    // The earlier branches rule out primitive, registered and registered-union
                    // items, so GetArrayItemTypeName falls through to the array's code or 'object'
                    // here.
                    object resolvedItem = _nameResolver.ResolveType(GetArrayItemTypeName(valueSchema));
                    if (resolvedItem is Type itemType)
                        arrayResolver.CreateArray(itemType, out arrayType);
                    else if (resolvedItem is string itemTypeName)
                        arrayResolver.CreateArray(itemTypeName, out arrayType);
                    else
                        arrayResolver.CreateArray(typeof(object), out arrayType);
                }
            }
            else
            {
                arrayResolver.CreateArray(typeof(object), out arrayType);
            }

            // Example: items that map to int produce a string-keyed dictionary of int arrays.
            dictionaryResolver.ResolveDictionary(typeof(string), arrayType, out CodeTypeReference arrayDictionaryType);
            writer.AddMember(arrayDictionaryType, propertyName, null, optional, null, null);
            return;
        }

        if (valueSchema.GetKind() == SchemaKind.Map)
        {
            if (valueSchema.GetDictionary() != null)
            {
                // A map value becomes a dictionary of dictionaries, and its inner value is a
                // primitive, a registered type or object.
                SchemaDefinition innerSchema = valueSchema.GetDictionary().GetSchema();
                CodeTypeReference innerType;
                if (innerSchema != null && innerSchema.GetKind() == SchemaKind.Primitive)
                {
                    dictionaryResolver.ResolveDictionary(typeof(string), _typeMapper.ConvertSchemaType(innerSchema) ?? typeof(object), out innerType);
                }
                else if (innerSchema != null && !string.IsNullOrEmpty(innerSchema.DisplayName) && _contextStore.typeByName.ContainsKey(innerSchema.DisplayName))
                {
                    dictionaryResolver.ResolveDictionary(typeof(string), _contextStore.typeByName[innerSchema.DisplayName], out innerType);
                }
                else
                {
                    dictionaryResolver.ResolveDictionary(typeof(string), typeof(object), out innerType);
                }

                dictionaryResolver.ResolveDictionary(typeof(string), innerType, out CodeTypeReference nestedDictionaryType);
                writer.AddMember(nestedDictionaryType, propertyName, null, optional, null, null);
                return;
            }

            // A map with no dictionary details falls back to a single-level string-to-object
            // dictionary.
            dictionaryResolver.ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference objectDictionaryType);
            writer.AddMember(objectDictionaryType, propertyName, null, optional, null, null);
            return;
        }

        if (valueSchema.GetKind() == SchemaKind.Primitive)
        {
            Type primitiveType = _typeMapper.ConvertSchemaType(valueSchema);
            // A primitive the mapper cannot convert writes no member at all.
            if (primitiveType != null)
            {
                _nullablePropertyHelper.AddDictionaryInstance(writer, propertyName, typeof(string), primitiveType, property.GetIsVisible(), optional, null);
            }
            return;
        }

        if (valueSchema.GetKind() == SchemaKind.Union)
        {
            _referenceResolver.GetTypeName(valueSchema.SourceName);
            // When the display name is not a union key, the union table is searched by stored name
            // instead, matching the name the reference resolver derives from SourceName.
            if (string.IsNullOrEmpty(valueSchema.DisplayName) || !_contextStore.unionMembersA.ContainsKey(valueSchema.DisplayName))
            {
                string schemaName = _referenceResolver.GetTypeName(valueSchema.SourceName);
                var match = _contextStore.unionMembersA.FirstOrDefault(kvp => kvp.Value.Item1 == schemaName);
                // FirstOrDefault on a dictionary yields a default pair with a null key when
                // nothing matches, so an empty key means no match.
                if (!string.IsNullOrEmpty(match.Key))
                {
                    writer.AddMember(propertyName, "Record<string, $valueType>", w => w.AddPlaceholder("$valueType", match.Value.Item1, match.Value.Item2), null, optional, null, null);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(valueSchema.DisplayName) && _contextStore.unionMembersA.ContainsKey(valueSchema.DisplayName))
            {
                WriteResolvedValueType(writer, propertyName, property, optional, _contextStore.unionMembersA[valueSchema.DisplayName].Item1);
                return;
            }

            // Otherwise the name the resolver derives from the union's source name goes through
            // the name resolver.
            WriteResolvedValueType(writer, propertyName, property, optional, _referenceResolver.GetTypeName(valueSchema.SourceName));
            return;
        }

        // An any-kind value gives a string-to-object dictionary.
        if (valueSchema.GetKind() == SchemaKind.Any)
        {
            dictionaryResolver.ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference anyDictionaryType);
            writer.AddMember(anyDictionaryType, propertyName, null, optional, null, null);
            return;
        }

        // Kinds not handled above use the resolver's name for SourceName.
        WriteResolvedValueType(writer, propertyName, property, optional, _referenceResolver.GetTypeName(valueSchema.SourceName));
    }

    private void WriteResolvedValueType(ISchemaWriter writer, string propertyName, PropertyDefinition property, bool optional, string typeName)
    {
        // The name resolver may return a Type, a string type name or something else, and each
        // result uses a different writer call.
        object resolved = _nameResolver.ResolveType(typeName);
        if (resolved is Type valueType)
        {
            // Types go through the nullable-property helper, which also receives the property's
            // visibility flag.
            _nullablePropertyHelper.AddDictionaryInstance(writer, propertyName, typeof(string), valueType, property.GetIsVisible(), optional, null);
            return;
        }

        if (resolved is string valueTypeName)
        {
            ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), valueTypeName, out CodeTypeReference dictionaryType);
            writer.AddMember(dictionaryType, propertyName, null, optional, null, null);
            return;
        }

        // Anything else, including null, becomes a string-to-object dictionary through the helper.
        _nullablePropertyHelper.AddDictionaryInstance(writer, propertyName, typeof(string), typeof(object), property.GetIsVisible(), optional, null);
    }

    /// <summary>
    /// Names an array's item type, trying in order the primitive's source name, the resolver's name
    /// for a registered type, a registered union's stored name and the array's code; it returns
    /// 'object' when none of these fits.
    /// </summary>
    private string? GetArrayItemTypeName(SchemaDefinition schema)
    {
        // A null schema, or one with no array details, gives 'object' rather than throwing.
        if (schema?.GetArrayType() == null)
            return "object";

        if (schema.GetArrayType().GetOptions() != null)
        {
            SchemaDefinition items = schema.GetArrayType().GetOptions();
            if (items.GetKind() == SchemaKind.Primitive)
                return items.SourceName;

            if (!string.IsNullOrEmpty(items.DisplayName) && _contextStore.typeByName.ContainsKey(items.DisplayName))
                return _referenceResolver.GetTypeName(items.SourceName);

            if (items.GetKind() == SchemaKind.Union && !string.IsNullOrEmpty(items.DisplayName) && _contextStore.unionMembersA.ContainsKey(items.DisplayName))
                return _contextStore.unionMembersA[items.DisplayName].Item1;
        }

        // Also reached when items exist but match none of the cases above.
        if (!string.IsNullOrEmpty(schema.GetArrayType().GetCode()))
            return schema.GetArrayType().GetCode();

        return "object";
    }
}
