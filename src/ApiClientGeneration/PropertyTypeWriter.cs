/*
 * Turns one OpenAPI property definition into a typed member on a schema writer. WriteProperty is
 * the entry point: it tries a fixed order of cases (resolved schema reference, anyOf/oneOf union,
 * map, array, primitive) and returns after the first one that adds a member, with object as the
 * last resort. Array shapes go through ResolveArrayReference, which recurses for nested arrays.
 * Map shapes go through WriteMapProperty and ResolveMapValueType, which can call back into
 * ResolveArrayReference. Every lookup reads the dictionaries on the shared ContextStore, and every
 * array or dictionary type is built by casting the Definition to a resolver interface.
 */
using System;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration;

/// <summary>
/// Implementation of property type resolution for TypeScript code generation
/// </summary>
internal class PropertyTypeWriter : ArrayParameterWriter {
    /// <summary>
    /// Source of all name lookups: typeByName for emitted schemas, unionMembersA for anyOf/oneOf
    /// unions, unionMembersB for the other shared types, and unionMembersC for named maps, plus the
    /// IsRequired flag that controls description comments.
    /// </summary>
    private readonly ContextStore _typeResolver;
    private readonly TypeMapper _typeMapper;
    private readonly NameResolver _nameResolver;
    private readonly ITypeDefinitionWriter _typeGenerator;
    private readonly INullablePropertyHelper _propertyHelper;
    /// <summary>
    /// Always used through explicit casts to IArrayResolver&lt;Definition&gt; and
    /// IDictionaryResolver&lt;Definition&gt;, so the object passed in must implement both or the
    /// first cast throws InvalidCastException.
    /// </summary>
    private readonly Definition _code;

    /// <summary>
    /// Only stores the dependencies, with no null checks, so a null argument surfaces only when the
    /// member is first used.
    /// </summary>
    public PropertyTypeWriter(
        ContextStore typeResolver,
        TypeMapper typeMapper,
        NameResolver nameResolver,
        ITypeDefinitionWriter typeGenerator,
        INullablePropertyHelper propertyHelper,
        Definition code) {
        _typeResolver = typeResolver;
        _typeMapper = typeMapper;
        _nameResolver = nameResolver;
        _typeGenerator = typeGenerator;
        _propertyHelper = propertyHelper;
        _code = code;
    }

    /// <summary>
    /// propertyName names the member that is added; tsPropertyName appears only in the exception
    /// message. isRequired is passed through unchanged to whichever writer call adds the member.
    /// </summary>
    public void WriteProperty(
        ISchemaWriter parentClass,
        string propertyName,
        string tsPropertyName,
        PropertyDefinition propertyInfo,
        bool isRequired) {

        // Built only when the store's IsRequired flag is set and the property has a description.
        // It is passed to the resolved-reference, primitive, object-fallback and schema-less
        // branches; the union and map branches pass null, so they drop the description.
        Action<CommentBuilder>? schemaExtraAction = null;

        if (_typeResolver.IsRequired && !string.IsNullOrEmpty(propertyInfo.Description)) {
            schemaExtraAction = (comment) => {
                comment.AddPlaceholder(propertyInfo.Description);
            };
        }

        // With no primary schema, control goes to the else branch, which needs ArrayItemTypeName
        // or throws.
        SchemaDefinition? schema = propertyInfo.GetPrimary();

        // Check if the property has a schema
        if (schema != null) {
            // First check if this is a reference to a resolved schema
            if (!string.IsNullOrEmpty(schema.DisplayName) &&
                _typeResolver.typeByName.TryGetValue(schema.DisplayName, out var referencedSchema)) {

                // This check runs before any Kind test, so a union or map whose DisplayName is
                // also a key in typeByName is written as that referenced type.
                _propertyHelper.AddInstance(parentClass, propertyName, referencedSchema, propertyInfo.IsNullable, isRequired, schemaExtraAction);
                return;
            }

            // Handle AnyOf types - resolve the first type name
            if (schema.Kind == SchemaKind.AnyOf &&
                !string.IsNullOrEmpty(schema.DisplayName) &&
                _typeResolver.unionMembersA.TryGetValue(schema.DisplayName, out var anyOfResult)) {

                // ResolveType returns an object that is handled in three ways: a CLR Type becomes
                // a scalar instance, a string becomes an array of that name, and anything else
                // (including null) becomes object.
                object? anyOfType = _nameResolver.ResolveType(anyOfResult.Item1);
                if (anyOfType is Type anyOfSystemType) {
                    _propertyHelper.AddInstance(parentClass, propertyName, anyOfSystemType, propertyInfo.IsNullable, isRequired, null);
                    return;
                }
                // The name is wrapped in an array reference and added directly, without the
                // property's nullability.
                if (anyOfType is string anyOfTypeName) {
                    ((IArrayResolver<Definition>)_code).CreateArray(anyOfTypeName, out ArrayReference anyOfArray);
                    parentClass.AddMember(anyOfArray, propertyName, null, isRequired, null, null);
                    return;
                }
                // Reached when the union name resolves to neither a Type nor a string.
                _propertyHelper.AddInstance(parentClass, propertyName, typeof(object), propertyInfo.IsNullable, isRequired, null);
                return;
            }

            // Handle OneOf types - resolve the first type name
            if (schema.Kind == SchemaKind.OneOf &&
                !string.IsNullOrEmpty(schema.DisplayName) &&
                _typeResolver.unionMembersA.TryGetValue(schema.DisplayName, out var oneOfResult)) {

                // OneOf is looked up in the same unionMembersA dictionary as AnyOf and follows the
                // same three outcomes.
                object? oneOfType = _nameResolver.ResolveType(oneOfResult.Item1);
                if (oneOfType is Type oneOfSystemType) {
                    _propertyHelper.AddInstance(parentClass, propertyName, oneOfSystemType, propertyInfo.IsNullable, isRequired, null);
                    return;
                }
                if (oneOfType is string oneOfTypeName) {
                    ((IArrayResolver<Definition>)_code).CreateArray(oneOfTypeName, out ArrayReference oneOfArray);
                    parentClass.AddMember(oneOfArray, propertyName, null, isRequired, null, null);
                    return;
                }
                _propertyHelper.AddInstance(parentClass, propertyName, typeof(object), propertyInfo.IsNullable, isRequired, null);
                return;
            }

            // Handle map types with a resolved map reference
            if (schema.Kind == SchemaKind.Map &&
                !string.IsNullOrEmpty(schema.DisplayName) &&
                _typeResolver.unionMembersC.TryGetValue(schema.DisplayName, out var mapResult)) {

                ((IArrayResolver<Definition>)_code).CreateArray(mapResult.Item1, out ArrayReference mapArray);
                // The member is an array of the name stored in unionMembersC, not the map itself.
                parentClass.AddMember(mapArray, propertyName, null, isRequired, null, null);
                return;
            }

            // Handle map types with additional properties
            if (schema.Kind == SchemaKind.Map && schema.GetDictionary() != null) {
                // The map's value schema decides which of the two nested shapes below applies; if
                // it matches neither, control falls through to WriteMapProperty.
                SchemaDefinition? valueSchema = schema.GetDictionary().GetSchema();

                // A value counts as array-shaped when its Kind is Array or when it is an Object
                // that carries an array type, the same test that is used for properties further
                // down.
                if (valueSchema != null &&
                    (valueSchema.Kind == SchemaKind.Array || (valueSchema.Kind == SchemaKind.Object && valueSchema.GetArrayType() != null))) {

                    // Null-conditional because a value of Kind Array may still lack an array type,
                    // and in that case both inner branches are skipped.
                    SchemaDefinition? itemSchema = valueSchema.GetArrayType()?.GetOptions();

                    // Values are arrays of a resolved schema
                    if (itemSchema != null &&
                        !string.IsNullOrEmpty(itemSchema.DisplayName) &&
                        _typeResolver.typeByName.TryGetValue(itemSchema.DisplayName, out var itemReferencedSchema)) {

                        ((IArrayResolver<Definition>)_code).CreateArray(itemReferencedSchema, out ArrayReference itemArray);
                        ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), itemArray, out CodeTypeReference itemMap);
                        ((IArrayResolver<Definition>)_code).CreateArray(itemMap, out ArrayReference itemMapArray);
                        // Builds from the inside out. For example, values that are arrays of a
                        // resolved Pet schema give an array of (string → array of Pet).
                        parentClass.AddMember(itemMapArray, propertyName, null, isRequired, null, null);
                        return;
                    }

                    // Values are arrays of maps whose values are primitive arrays
                    if (itemSchema != null && itemSchema.Kind == SchemaKind.Map && itemSchema.GetDictionary() != null) {
                        // Handles values that are arrays of maps whose own values are arrays,
                        // provided the innermost items are primitive.
                        SchemaDefinition? nestedSchema = itemSchema.GetDictionary().GetSchema();

                        if (nestedSchema != null &&
                            (nestedSchema.Kind == SchemaKind.Array || (nestedSchema.Kind == SchemaKind.Object && nestedSchema.GetArrayType() != null))) {

                            SchemaDefinition? nestedItemSchema = nestedSchema.GetArrayType()?.GetOptions();

                            if (nestedItemSchema != null && nestedItemSchema.Kind == SchemaKind.Primitive) {
                                // A primitive the mapper cannot type becomes object here instead
                                // of abandoning the branch.
                                Type nestedItemType = _typeMapper.ConvertSchemaType(nestedItemSchema) ?? typeof(object);

                                ((IArrayResolver<Definition>)_code).CreateArray(nestedItemType, out ArrayReference nestedArray);
                                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), nestedArray, out CodeTypeReference nestedMap);
                                ((IArrayResolver<Definition>)_code).CreateArray(nestedMap, out ArrayReference nestedMapArray);
                                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), nestedMapArray, out CodeTypeReference outerMap);
                                ((IArrayResolver<Definition>)_code).CreateArray(outerMap, out ArrayReference outerMapArray);
                                // Five nested wrappers. For an integer leaf, the chain is array of
                                // int, then string → array of int, then an array of that, then
                                // string → that array, and finally an array of that map.
                                parentClass.AddMember(outerMapArray, propertyName, null, isRequired, null, null);
                                return;
                            }
                        }
                    }
                }

                // Any map not caught above arrives here, including nested shapes that failed a
                // condition. With withAccessorComment true and isMap false, WriteMapProperty adds
                // the map wrapped in one array.
                WriteMapProperty(parentClass, propertyName, schema.GetDictionary(), isRequired, true, false);
                return;
            }

            // Handle array types
            if (schema.Kind == SchemaKind.Array || (schema.Kind == SchemaKind.Object && schema.GetArrayType() != null)) {
                // An Object with an array type is treated as an array, which matches the test used
                // for map values.
                WriteArrayProperty(parentClass, propertyName, schema, propertyInfo.IsNullable, isRequired);
                return;
            }

            // Handle primitive types
            if (schema.Kind == SchemaKind.Primitive) {
                // When the mapper returns null, no member is added here and control drops to the
                // object fallback below.
                Type? primitiveType = _typeMapper.ConvertSchemaType(schema);

                if (primitiveType != null) {
                    _propertyHelper.AddInstance(parentClass, propertyName, primitiveType, propertyInfo.IsNullable, isRequired, schemaExtraAction);
                    return;
                }
            }

            // A primitive the mapper cannot type, or any other shape not matched above, is
            // declared as object.
            _propertyHelper.AddInstance(parentClass, propertyName, typeof(object), propertyInfo.IsNullable, isRequired, schemaExtraAction);
        }
        else {
            // Handle array properties with an item type name
            if (!string.IsNullOrEmpty(propertyInfo.ArrayItemTypeName)) {
                // The hydrator leaves a $ref item's name in its canonical form, the key of the
                // emitted type, so a referenced item is found there before the name resolver runs.
                if (_typeResolver.typeByName.TryGetValue(propertyInfo.ArrayItemTypeName, out var itemReference)) {
                    ((IArrayResolver<Definition>)_code).CreateArray(itemReference, out ArrayReference referencedArray);
                    parentClass.AddMember(referencedArray, propertyName, null, isRequired, schemaExtraAction, null);
                    return;
                }
                // Unions and aliases are kept under the same key, with their name and shared file:
                // the array is written from that name, which the model imports from that file.
                if (_typeResolver.unionMembersA.TryGetValue(propertyInfo.ArrayItemTypeName, out var sharedItem) ||
                    _typeResolver.unionMembersB.TryGetValue(propertyInfo.ArrayItemTypeName, out sharedItem)) {
                    // Uses the template overload: the placeholder receives the stored name and
                    // file (Item1, Item2), and the property's nullability is not passed.
                    parentClass.AddMember(propertyName, "Array<$itemType>", writer => writer.AddPlaceholder("$itemType", sharedItem.Item1, sharedItem.Item2), null, isRequired, schemaExtraAction, null);
                    return;
                }
                // Reached only when the item name is in none of the store's dictionaries.
                object? itemType = _nameResolver.ResolveType(propertyInfo.ArrayItemTypeName);
                if (itemType is Type itemSystemType) {
                    // Primitive items go through the helper, which also receives nullability,
                    // unlike the raw AddMember calls.
                    _propertyHelper.AddArrayInstance(parentClass, propertyName, itemSystemType, propertyInfo.IsNullable, isRequired, schemaExtraAction);
                    return;
                }
                if (itemType is string itemTypeName) {
                    ((IArrayResolver<Definition>)_code).CreateArray(itemTypeName, out ArrayReference itemArray);
                    // A name that is not a CLR type is written as an array of that name.
                    parentClass.AddMember(itemArray, propertyName, null, isRequired, schemaExtraAction, null);
                    return;
                }
                // An item name that resolves to neither a Type nor a string produces a scalar
                // object member, not an array.
                _propertyHelper.AddInstance(parentClass, propertyName, typeof(object), propertyInfo.IsNullable, isRequired, schemaExtraAction);
                return;
            }

            // Array property without an item type is an invalid openapi document
            throw new InvalidOperationException($"Array property '{tsPropertyName}' has no item type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }
    }

    /// <summary>
    /// Adds the resolved array member. It falls back to object only when the schema has no array
    /// type, because ResolveArrayReference returns null only in that case.
    /// </summary>
    private void WriteArrayProperty(
        ISchemaWriter parentClass,
        string propertyName,
        SchemaDefinition schema,
        bool isNullable,
        bool isRequired) {

        // Nullability is not carried onto the array member; it is used only in the object
        // fallback.
        ArrayReference? itemArray = ResolveArrayReference(schema);

        if (itemArray != null) {
            parentClass.AddMember(itemArray, propertyName, null, isRequired, null, null);
            return;
        }

        // If a type can't be resolved, use object type
        _propertyHelper.AddInstance(parentClass, propertyName, typeof(object), isNullable, isRequired, null);
    }

    /// <summary>
    /// Tries numbered cases in order and returns the first match. Once the schema has an array
    /// type, the result is never null, because the last step always builds an array of object.
    /// </summary>
    private ArrayReference? ResolveArrayReference(
        SchemaDefinition? schema) {

        if (schema == null || schema.GetArrayType() == null) {
            return null;
        }

        // A null item schema skips straight to step 6, the item type name.
        SchemaDefinition? itemSchema = schema.GetArrayType().GetOptions();

        // 1. Nested array types
        if (itemSchema != null) {
            if (itemSchema.Kind == SchemaKind.Array || (itemSchema.Kind == SchemaKind.Object && itemSchema.GetArrayType() != null)) {
                // Recursion adds one array level per nesting. For example, an array of arrays of
                // integers returns array of int from the inner call, which is wrapped again here.
                // If the inner item has no array type, the result is null and later steps run with
                // the item schema.
                ArrayReference? nestedArray = ResolveArrayReference(itemSchema);
                if (nestedArray != null) {
                    ((IArrayResolver<Definition>)_code).CreateArray(nestedArray, out ArrayReference nestedResult);
                    return nestedResult;
                }
            }
        }

        if (itemSchema != null) {
            // 2. Primitive item types
            if (itemSchema.Kind == SchemaKind.Primitive) {
                // An unmapped primitive does not become object here; it falls through to step 6.
                Type? itemType = _typeMapper.ConvertSchemaType(itemSchema);
                if (itemType != null) {
                    ((IArrayResolver<Definition>)_code).CreateArray(itemType, out ArrayReference primitiveResult);
                    return primitiveResult;
                }
            }
            else {
                // 3. References to resolved schemas
                if (!string.IsNullOrEmpty(itemSchema.DisplayName) &&
                    _typeResolver.typeByName.TryGetValue(itemSchema.DisplayName, out var referencedSchema)) {

                    ((IArrayResolver<Definition>)_code).CreateArray(referencedSchema, out ArrayReference referencedResult);
                    // A reference to an emitted schema is checked before the map cases, so a map
                    // item whose DisplayName is in typeByName becomes an array of that type.
                    return referencedResult;
                }

                // 4. References to resolved map types
                if (itemSchema.Kind == SchemaKind.Map &&
                    !string.IsNullOrEmpty(itemSchema.DisplayName) &&
                    _typeResolver.unionMembersC.TryGetValue(itemSchema.DisplayName, out var mapResult)) {

                    ((IArrayResolver<Definition>)_code).CreateArray(mapResult.Item1, out ArrayReference mapResultArray);
                    // The array holds the stored map name, as in the property-level map case.
                    return mapResultArray;
                }

                // 5. Map types with additional properties
                if (itemSchema.Kind == SchemaKind.Map && itemSchema.GetDictionary() != null) {
                    SchemaDefinition? valueSchema = itemSchema.GetDictionary().GetSchema();

                    if (valueSchema != null && valueSchema.Kind == SchemaKind.Primitive) {
                        // An unmapped primitive value becomes object, so the item is an array of
                        // string → object.
                        Type valueType = _typeMapper.ConvertSchemaType(valueSchema) ?? typeof(object);
                        ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), valueType, out CodeTypeReference primitiveMap);
                        ((IArrayResolver<Definition>)_code).CreateArray(primitiveMap, out ArrayReference primitiveMapArray);
                        return primitiveMapArray;
                    }

                    if (valueSchema != null &&
                        !string.IsNullOrEmpty(valueSchema.DisplayName) &&
                        _typeResolver.typeByName.TryGetValue(valueSchema.DisplayName, out var valueReferencedSchema)) {

                        ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), valueReferencedSchema, out CodeTypeReference referencedMap);
                        ((IArrayResolver<Definition>)_code).CreateArray(referencedMap, out ArrayReference referencedMapArray);
                        // Example: map items whose values reference a resolved Tag schema give an
                        // array of (string → Tag).
                        return referencedMapArray;
                    }

                    ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference objectMap);
                    ((IArrayResolver<Definition>)_code).CreateArray(objectMap, out ArrayReference objectMapArray);
                    // This object map covers every other value shape, so a map item that has a
                    // dictionary never reaches step 6.
                    return objectMapArray;
                }
            }
        }

        // 6. Item type names
        if (!string.IsNullOrEmpty(schema.GetArrayType().GetCode())) {
            // Reached when the item schema is null, an unmapped primitive, or a non-primitive that
            // matched no case above, such as a map without a dictionary or an unresolved nested
            // array.
            object? resolvedType = _nameResolver.ResolveType(schema.GetArrayType().GetCode());

            if (resolvedType is Type type) {
                ((IArrayResolver<Definition>)_code).CreateArray(type, out ArrayReference typeResult);
                return typeResult;
            }

            if (resolvedType is string typeName) {
                ((IArrayResolver<Definition>)_code).CreateArray(typeName, out ArrayReference nameResult);
                return nameResult;
            }
        }

        ((IArrayResolver<Definition>)_code).CreateArray(typeof(object), out ArrayReference objectResult);
        // Covers an empty item code and a name that resolves to neither a Type nor a string.
        return objectResult;
    }

    /// <summary>
    /// The flags choose the shape: isMap wraps the map in two arrays, withAccessorComment wraps it
    /// in one, and with both off the plain map is added. WriteProperty's call passes true and
    /// false, which gives one array.
    /// </summary>
    private void WriteMapProperty(
        ISchemaWriter parentClass,
        string propertyName,
        SchemaContext schema,
        bool isRequired,
        bool withAccessorComment = true,
        bool isMap = false) {

        // All of ResolveMapValueType's own fallbacks return typeof(object), so the else branch
        // below runs only if a looked-up value is itself null.
        object? resolvedType = ResolveMapValueType(schema);

        if (resolvedType != null) {

            CodeTypeReference mapValueType;

            // Dispatches on the runtime type of the resolved value; a value of any other type
            // becomes a string → object map.
            if (resolvedType is Type type) {
                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), type, out mapValueType);
            }
            else if (resolvedType is Builders.ITypeReference typeReference) {
                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), typeReference, out mapValueType);
            }
            else if (resolvedType is string typeName) {
                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), typeName, out mapValueType);
            }
            else {
                ((IDictionaryResolver<Definition>)_code).ResolveDictionary(typeof(string), typeof(object), out mapValueType);
            }

            // Checked first, so isMap takes precedence over withAccessorComment.
            if (isMap) {
                ((IArrayResolver<Definition>)_code).CreateArray(mapValueType, out ArrayReference innerArray);
                ((IArrayResolver<Definition>)_code).CreateArray(innerArray, out ArrayReference outerArray);

                parentClass.AddMember(
                    outerArray,
                    propertyName,
                    null,
                    isRequired,
                    null,
                    null
                );
            }
            else if (withAccessorComment) {
                ((IArrayResolver<Definition>)_code).CreateArray(mapValueType, out ArrayReference arrayType);

                // Adds the single-array form that WriteProperty's call produces.
                parentClass.AddMember(
                    arrayType,
                    propertyName,
                    null,
                    isRequired,
                    null,
                    null
                );
            }
            else {
                // Plain map member, reached only when both flags are false.
                parentClass.AddMember(
                    mapValueType,
                    propertyName,
                    null,
                    isRequired,
                    null,
                    null
                );
            }
        }
        // If a type can't be resolved, use a map of object type
        else {

            // Explicit false for nullability, because this method receives none from its caller.
            _propertyHelper.AddDictionaryInstance(
                parentClass,
                propertyName,
                typeof(string),
                typeof(object),
                false,
                isRequired,
                null);
        }
    }

    /// <summary>
    /// Returns a CLR Type, a union name string, a looked-up schema, or an array reference. Unlike
    /// WriteProperty, it checks primitives before the typeByName reference lookup.
    /// </summary>
    private object? ResolveMapValueType(
        SchemaContext schemaContext) {

        // A dictionary with no value schema maps to string → object.
        if (schemaContext.GetSchema() == null) {
            return typeof(object);
        }

        SchemaDefinition schema = schemaContext.GetSchema();

        // 1. Check primitive types
        if (schema.Kind == SchemaKind.Primitive) {
            // Unmapped primitives degrade to object instead of returning null.
            return _typeMapper.ConvertSchemaType(schema) ?? typeof(object);
        }

        // 2. Check if schema references another schema
        if (!string.IsNullOrEmpty(schema.DisplayName) &&
            _typeResolver.typeByName.TryGetValue(schema.DisplayName, out var referencedSchema)) {

            // Returned as stored; WriteMapProperty decides by its runtime type which dictionary
            // overload to use.
            return referencedSchema;
        }

        // 3. Check anyOf/oneOf references
        if (schema.Kind == SchemaKind.AnyOf &&
            !string.IsNullOrEmpty(schema.DisplayName) &&
            _typeResolver.unionMembersA.TryGetValue(schema.DisplayName, out var anyOfType)) {

            // Only the stored name (Item1) is returned; the file in Item2 is not used here.
            return anyOfType.Item1;
        }

        // Shares unionMembersA with AnyOf, exactly as in WriteProperty.
        if (schema.Kind == SchemaKind.OneOf &&
            !string.IsNullOrEmpty(schema.DisplayName) &&
            _typeResolver.unionMembersA.TryGetValue(schema.DisplayName, out var oneOfType)) {

            return oneOfType.Item1;
        }

        // 4. Check array types
        if (schema.Kind == SchemaKind.Array && schema.GetArrayType() != null) {
            // Only Kind Array is checked here, so an Object that carries an array type falls
            // through to object. ResolveArrayReference cannot return null here, because the array
            // type was just checked.
            return ResolveArrayReference(schema);
        }

        // Any value schema that matched none of the cases above, including unlisted unions and
        // maps, becomes object.
        return typeof(object); // Fallback type
    }

}
