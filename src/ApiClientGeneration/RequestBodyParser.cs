/*
 * Maps dictionary-shaped and array-of-dictionary schemas to response models whose template type is
 * a built extension holding one placeholder ($array or $dict) bound to the composed collection
 * type. The entry method dispatches on the schema's shape. Each mapper walks one level deeper into
 * value and item schemas and composes array and string-keyed dictionary references through the
 * object type's resolver interfaces. Every successful result copies its read-only flag and comment
 * from the response schema, and any shape that is not recognised returns null.
 */
using Abstractions;
using App.Codegen;
using App.OpenApi.Models;
using Builders;
using ITypeReference = Builders.ITypeReference;

namespace ApiClientGeneration;

internal class RequestBodyParser(ContextStore ctx, Definition objectType, SymbolResolver modelTools) : IRequestBodyParser
{
    /// <summary>
    /// Array schemas are routed only when their items are dictionaries with dictionary info. Other
    /// arrays fall through to the dictionary check, which fails for them, so they return null.
    /// </summary>
    public ResponseModel? Map(SchemaDefinition schema, ResponseResult response)
    {
        if (schema.GetKind() == SchemaKind.Array)
        {
            if (schema.GetArrayType()?.GetOptions()?.GetKind() == SchemaKind.Dictionary && schema.GetArrayType().GetOptions().GetDictionary() != null)
            {
                return MapArrayOfDictionaries(schema, response);
            }
        }

        if (schema.GetKind() == SchemaKind.Dictionary && schema.GetDictionary() != null)
        {
            return MapDictionary(schema, response);
        }

        return null;
    }

    /// <summary>
    /// Handles an array whose items are dictionaries. If the dictionary values are arrays of a
    /// registered named type T, the result is an array of Dictionary&lt;string, T[]&gt;. If those
    /// value arrays hold dictionaries instead, the work passes to the nested mapper.
    /// </summary>
    private ResponseModel? MapArrayOfDictionaries(SchemaDefinition schema, ResponseResult response)
    {
        var valueSchema = schema.GetArrayType().GetOptions().GetDictionary().GetSchema();

        if (valueSchema != null)
        {
            // && binds tighter than ||, so this accepts any array, but an object only when it
            // carries array info.
            if (valueSchema.GetKind() == SchemaKind.Array || valueSchema.GetKind() == SchemaKind.Object && valueSchema.GetArrayType() != null)
            {
                var itemSchema = valueSchema.GetArrayType()?.GetOptions();

                // The item type must already be registered under its display name; the indexer
                // below relies on this check.
                if (itemSchema != null && !string.IsNullOrEmpty(itemSchema.DisplayName) && ctx.typeByName.ContainsKey(itemSchema.DisplayName))
                {
                    // Builds from the inside out: T becomes T[], then a string-keyed dictionary of
                    // T[], then an array of those dictionaries, which becomes the $array
                    // placeholder.
                    var itemType = ctx.typeByName[itemSchema.DisplayName];
                    ((IArrayResolver<Definition>)objectType).CreateArray(itemType, out var itemArray);
                    ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), (ITypeReference)itemArray, out var dictType);
                    ((IArrayResolver<Definition>)objectType).CreateArray((ITypeReference)dictType, out var arrayType);
                    ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$array", writer => writer.AddPlaceholder("$array", (ITypeReference)arrayType)), out var extension);

                    var result = new ResponseModel();
                    result.SetTemplateType(extension);
                    // Optionality follows the response schema's read-only flag, and the namespace
                    // name follows its comment, which is empty when absent. Every mapper here
                    // copies these the same way.
                    result.SetIsOptional(response.GetSchema().GetIsReadOnly());
                    result.SetIsVisible(true);
                    result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

                    return result;
                }

                if (itemSchema != null && itemSchema.GetKind() == SchemaKind.Dictionary && itemSchema.GetDictionary() != null)
                {
                    return MapArrayOfNestedDictionaries(itemSchema, response);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Receives the inner dictionary schema, which is the item of the outer dictionary's value
    /// arrays. Only primitive items are mapped; named item types return null here.
    /// </summary>
    private ResponseModel? MapArrayOfNestedDictionaries(SchemaDefinition schema, ResponseResult response)
    {
        var valueSchema = schema.GetDictionary().GetSchema();

        if (valueSchema != null)
        {
            if (valueSchema.GetKind() == SchemaKind.Array || valueSchema.GetKind() == SchemaKind.Object && valueSchema.GetArrayType() != null)
            {
                var itemSchema = valueSchema.GetArrayType()?.GetOptions();

                if (itemSchema != null && itemSchema.GetKind() == SchemaKind.Primitive)
                {
                    // For a primitive item P, the composed type is Dictionary<string,
                    // Dictionary<string, P[]>[]>[]. That matches the two dictionary levels and
                    // three array levels walked to reach P.
                    var systemType = modelTools.GetPrimitiveType(itemSchema);

                    if (systemType != null)
                    {
                        ((IArrayResolver<Definition>)objectType).CreateArray(systemType, out var itemArray);
                        ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), (ITypeReference)itemArray, out var innerDictType);
                        ((IArrayResolver<Definition>)objectType).CreateArray((ITypeReference)innerDictType, out var innerArray);
                        ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), (ITypeReference)innerArray, out var outerDictType);
                        ((IArrayResolver<Definition>)objectType).CreateArray((ITypeReference)outerDictType, out var arrayType);
                        ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$array", writer => writer.AddPlaceholder("$array", (ITypeReference)arrayType)), out var extension);

                        var result = new ResponseModel();
                        result.SetTemplateType(extension);
                        result.SetIsOptional(response.GetSchema().GetIsReadOnly());
                        result.SetIsVisible(true);
                        result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

                        return result;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Maps a string-keyed dictionary by checking its value schema in this order: array values of a
    /// registered type, then a registered value type by display name, then by source name with and
    /// without the components prefix, then a primitive value.
    /// </summary>
    private ResponseModel? MapDictionary(SchemaDefinition schema, ResponseResult response)
    {
        var valueSchema = schema.GetDictionary().GetSchema();

        if (valueSchema != null)
        {
            if (valueSchema.GetKind() == SchemaKind.Array || valueSchema.GetKind() == SchemaKind.Object && valueSchema.GetArrayType() != null)
            {
                var itemSchema = valueSchema.GetArrayType()?.GetOptions();

                // An array-valued dictionary returns null here when its item type is unregistered,
                // without falling through to the later value checks.
                if (itemSchema == null || string.IsNullOrEmpty(itemSchema.DisplayName) || !ctx.typeByName.ContainsKey(itemSchema.DisplayName))
                {
                    return null;
                }

                // Produces Dictionary<string, T[]>, exposed through the $dict placeholder.
                var itemType = ctx.typeByName[itemSchema.DisplayName];
                ((IArrayResolver<Definition>)objectType).CreateArray(itemType, out var itemArray);
                ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), (ITypeReference)itemArray, out var dictType);
                ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$dict", writer => writer.AddPlaceholder("$dict", (ITypeReference)dictType)), out var extension);

                var result = new ResponseModel();
                result.SetTemplateType(extension);
                result.SetIsOptional(response.GetSchema().GetIsReadOnly());
                result.SetIsVisible(true);
                result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

                return result;
            }
        }

        // A value whose display name is registered maps directly to Dictionary<string, T>.
        if (valueSchema != null && !string.IsNullOrEmpty(valueSchema.DisplayName) && ctx.typeByName.ContainsKey(valueSchema.DisplayName))
        {
            var valueType = ctx.typeByName[valueSchema.DisplayName];
            ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), valueType, out var dictType);
            ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$dict", writer => writer.AddPlaceholder("$dict", (ITypeReference)dictType)), out var extension);

            var result = new ResponseModel();
            result.SetTemplateType(extension);
            result.SetIsOptional(response.GetSchema().GetIsReadOnly());
            result.SetIsVisible(true);
            result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

            return result;
        }

        // A value with source name Pet is looked up first as #/components/schemas/Pet, then as
        // Pet, and the first registered key wins.
        if (valueSchema != null && !string.IsNullOrEmpty(valueSchema.SourceName))
        {
            foreach (var key in new[] { "#/components/schemas/" + valueSchema.SourceName, valueSchema.SourceName })
            {
                if (ctx.typeByName.ContainsKey(key))
                {
                    var valueType = ctx.typeByName[key];
                    ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), valueType, out var dictType);
                    ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$dict", writer => writer.AddPlaceholder("$dict", (ITypeReference)dictType)), out var extension);

                    var result = new ResponseModel();
                    result.SetTemplateType(extension);
                    result.SetIsOptional(response.GetSchema().GetIsReadOnly());
                    result.SetIsVisible(true);
                    result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

                    return result;
                }
            }
        }
        else if (valueSchema != null && valueSchema.GetKind() == SchemaKind.Primitive)
        {
            // This branch is reached only when the source name is empty. A non-empty source name
            // takes the branch above, even when neither key is found there. A primitive value type
            // P gives Dictionary<string, P>.
            var systemType = modelTools.GetPrimitiveType(valueSchema);

            if (systemType != null)
            {
                ((IDictionaryResolver<Definition>)objectType).ResolveDictionary(typeof(string), systemType, out var dictType);
                ((ITypeRegistry<Definition>)objectType).Build(options => options.Configure("$dict", writer => writer.AddPlaceholder("$dict", (ITypeReference)dictType)), out var extension);

                var result = new ResponseModel();
                result.SetTemplateType(extension);
                result.SetIsOptional(response.GetSchema().GetIsReadOnly());
                result.SetIsVisible(true);
                result.SetNamespaceName(response.GetSchema().GetComment() ?? string.Empty);

                return result;
            }
        }

        return null;
    }
}
