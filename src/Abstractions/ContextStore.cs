/*
 * Holds the shared lookup tables and caches that the parsers read during one generation pass:
 * named type references, schemas by name, union member tables, operation groups and response
 * schemas. Array and dictionary references are memoised under string keys, so repeated requests
 * for the same element types reuse one built reference. Schema nodes are memoised per schema
 * instance. Other code fills the tables, which are plain public dictionaries and sets; nothing
 * here orders or checks their contents.
 */
using System.Collections.Generic;
using App.Codegen;
using App.CodegenRules;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace Abstractions;

internal class ContextStore
{
    private readonly Dictionary<string, ArrayReference> arrayCache = new();

    private readonly Dictionary<string, CodeTypeReference> dictionaryCache = new();

    public TypeDescriptor PrimaryType { get; set; } = default!;

    public TypeDescriptor SecondaryType { get; set; } = default!;

    public TypeDescriptor TertiaryType { get; set; } = default!;

    public bool IsRequired { get; set; }

    /// <summary>
    /// Returns the node already cached for this schema instance, or creates one wrapping it and
    /// caches it, so repeated calls with the same schema get the same node.
    /// </summary>
    public IScriptWriter GetOrAddNode(SchemaDefinition schema)
    {
        if (nodeCache.TryGetValue(schema, out var node))
        {
            return node;
        }

        node = new IScriptWriter { Record = schema };
        nodeCache[schema] = node;

        return node;
    }

    /// <summary>
    /// The cache key uses only the element type's hash code. Once a key is cached, the definition
    /// passed on a later call is ignored, and element types with equal hash codes share one array
    /// reference; for example, element hash 42 gives key array_42.
    /// </summary>
    public ArrayReference GetArrayType(Definition definition, Builders.ITypeReference elementType)
    {
        var key = $"array_{elementType.GetHashCode()}";

        if (arrayCache.TryGetValue(key, out var cached))
        {
            return cached;
        }

        ((IArrayResolver<Definition>)definition).CreateArray(elementType, out var arrayType);
        arrayCache[key] = arrayType;

        return arrayType;
    }

    /// <summary>
    /// The key holds both hash codes in order, so key and value types are not interchangeable:
    /// hashes 1 and 2 give dict_1_2, which is distinct from dict_2_1.
    /// </summary>
    public CodeTypeReference GetDictionaryType(Definition definition, Builders.ITypeReference keyType, Builders.ITypeReference valueType)
    {
        var key = $"dict_{keyType.GetHashCode()}_{valueType.GetHashCode()}";

        if (dictionaryCache.TryGetValue(key, out var cached))
        {
            return cached;
        }

        ((IDictionaryResolver<Definition>)definition).ResolveDictionary(keyType, valueType, out var dictionaryType);
        dictionaryCache[key] = dictionaryType;

        return dictionaryType;
    }

    public readonly Dictionary<SchemaDefinition, IScriptWriter> nodeCache = new();

    public readonly Dictionary<string, Builders.ITypeReference> typeByName = new();

    public readonly Dictionary<string, Endpoint> schemaTypes = new();

    public readonly Dictionary<string, SchemaDefinition> schemaByName = new();

    public readonly Dictionary<string, (string, TypeDescriptor)> unionMembersA = new();

    public readonly Dictionary<string, (string, TypeDescriptor)> unionMembersB = new();

    public readonly Dictionary<string, (string, TypeDescriptor)> unionMembersC = new();

    public readonly OperationGrouper refResolver = new();

    public readonly List<OperationGrouper.OperationGroup> refList = new();

    public readonly Dictionary<string, IValueHolder> responseSchemas = new();

    public readonly List<SchemaDefinition> allSchemas = new();

    public readonly HashSet<string> seenNames = new();

    public readonly HashSet<string> seenTypeNames = new();

    public readonly HashSet<string> seenKeys = new();

    public readonly HashSet<string> seenIds = new();
}
