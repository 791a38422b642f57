/*
 * Emits one types file for a definition's extracted schema types and records each emitted type in
 * a shared ContextStore, and separately turns schema references into placeholder keys in a
 * caller-supplied map. EmitDefinition binds the emitter, orders the types through the mapper, then
 * asks the file generator to build the file through a callback that writes the schema and its
 * referenced groups. Once a file comes back, every group is registered in the store under its name
 * and that file. The reference methods depend on EmitDefinition having run first, because their
 * array and dictionary cases go through currentDefinition, which only EmitDefinition sets.
 */
using App.OpenApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using App.OpenApi.Filters;
using Abstractions;
using App.Codegen;
using App.Bootstrap;
using Builders;
#nullable enable
namespace ApiClientGeneration
{
    class TypeDefinitionWriter : ITypeDefinitionWriter
    {
        /// <summary>
        /// Shared store that EmitDefinition appends schemas, seen names, union members and nodes
        /// to.
        /// </summary>
        private readonly ContextStore contextStore;
        private readonly IExtractedTypeMapper typeMapper;
        private readonly ITypeEmitter typeEmitter;
        private readonly ITypeReferenceResolver referenceResolver;
        private readonly IEmitOptionsProvider emitOptionsProvider;
        private readonly IFileGenerator fileGenerator;
        /// <summary>
        /// Set by EmitDefinition and read by the array and dictionary cases of ResolveReference.
        /// </summary>
        private Definition? currentDefinition;
        public TypeDefinitionWriter(ContextStore contextStore, IExtractedTypeMapper typeMapper, ITypeEmitter typeEmitter, ITypeReferenceResolver referenceResolver, IEmitOptionsProvider emitOptionsProvider, IFileGenerator fileGenerator)
        {
            this.contextStore = contextStore;
            this.typeMapper = typeMapper;
            this.typeEmitter = typeEmitter;
            this.referenceResolver = referenceResolver;
            this.emitOptionsProvider = emitOptionsProvider;
            this.fileGenerator = fileGenerator;
        }


        public TypeDescriptor? EmitDefinition(Definition definition, List<SchemaDefinition> extractedTypes, AngularOptions? angularOptions = null, TypeDescriptor? aliasTypesFile = null)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            if (extractedTypes == null)
            {
                throw new ArgumentNullException("extractedTypes");
            }

            currentDefinition = definition;

            typeEmitter.BindOutput(definition);

            // Schemas are appended before the empty check below, so they stay in the store even
            // when no file is emitted, and repeated calls keep accumulating them.
            contextStore.allSchemas.AddRange(extractedTypes);

            var orderedTypes = typeMapper.Resolve(extractedTypes);

            // With no groups the method returns null before adding a file, and TertiaryType is
            // left unchanged.
            if (!orderedTypes.GetGroups()
                .Any())
            {
                return null;
            }

            var typeScriptFile = (TypeDescriptor?)null;
            // The callback runs inside the file generator, so the flag rewrite and both Configure
            // registrations only happen if it invokes the callback; the descriptor it produces
            // comes back through the out argument.
            fileGenerator.AddFile(definition, emitOptionsProvider.GetUnionTypesFeatureName(), null, angularOptions, item =>
            {
                // When an alias file is supplied, a Configure handler adds that descriptor to the
                // item's emit args.
                if (aliasTypesFile != null)
                {
                    ((ISubscribable<ExtractedItem>)item).Configure(args => ((IFilterSink<IEmitArgs>)args).Add(aliasTypesFile));
                }
                // The flags are copied into a set, Dictionary is dropped, and the collection is
                // cleared and refilled, so afterwards it holds each remaining flag once and never
                // Dictionary.
                var typesToIgnore = new HashSet<HelperTypeKind>(
                    orderedTypes.GetFlags());

                if (typesToIgnore.Contains(HelperTypeKind.Dictionary))
                {
                    typesToIgnore.Remove(HelperTypeKind.Dictionary);
                }

                orderedTypes.GetFlags()
                    .Clear();

                foreach (var type in typesToIgnore)
                {
                    orderedTypes.GetFlags()
                        .Add(type);
                }

                // Runs after the flag rewrite, so the emitter sees the flags without Dictionary.
                typeEmitter.WriteSchema(item, orderedTypes);

                ((ISubscribable<ExtractedItem>)item).Configure(args =>
                {
                    // For each group, a name is recorded in seenNames only when WriteReferenced
                    // returns true for it.
                    foreach (var type in orderedTypes.GetGroups())
                        if (typeEmitter.WriteReferenced(args, type))
                        {
                            contextStore.seenNames.Add(type.ReadName());
                        }
                });
            }, out typeScriptFile);

            if (typeScriptFile != null)
            {
                foreach (var type in orderedTypes.GetGroups())
                {
                    // Groups with an empty display name get no union entry, and a later group with
                    // the same display name overwrites an earlier one.
                    if (!string.IsNullOrEmpty(type.ReadDefinition().DisplayName))
                    {
                        contextStore.unionMembersA[type.ReadDefinition()
                            .DisplayName] = (type.ReadName(), typeScriptFile);
                    }

                    // Every group's node is repointed at the new file: its resolver is cleared and
                    // its key and formatter become the group name and file.
                    var mediaTypeEntry = contextStore.GetOrAddNode(type.ReadDefinition());
                    mediaTypeEntry.SetResolver((Builders.ITypeReference?)null);
                    mediaTypeEntry.SetKey(type.ReadName());
                    mediaTypeEntry.SetFormatter(typeScriptFile);
                }
            }

            // Set to the returned value, which is null when the generator produced no file.
            contextStore.TertiaryType = typeScriptFile;
            return typeScriptFile;
        }
        
        /// <summary>
        /// Tries the body's schema through the resolver first, then its name, then falls back to
        /// object; every path except a Literal reference adds exactly one entry for the returned
        /// key.
        /// </summary>
        public string ResolvePropertyReference(App.OpenApi.Models.SchemaContext jsonResponseBody, Dictionary<string, object> knownTypeMap)
        {
            if (jsonResponseBody?.GetSchema() != null)
            {
                var schema = referenceResolver.ToTypeInfo(jsonResponseBody.GetSchema());

                if (schema != null)
                {
                    return ResolveReference(schema, knownTypeMap);
                }
            }

            // Reached when there is no schema or the resolver returned null; the name is converted
            // by SchemaTypeHelpers.ToClrType and stored under the next key.
            if (jsonResponseBody != null && !string.IsNullOrEmpty(jsonResponseBody.GetName()))
            {
                // Keys are "$ref" plus the map's current count, so in an empty map this entry is
                // "$ref0".
                var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                var systemType = SchemaTypeHelpers.ToClrType(jsonResponseBody.GetName());
                knownTypeMap[referenceKey] = systemType;
                return referenceKey;
            }

            {
                // A null body, or one with neither a usable schema nor a name, maps to object.
                var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                knownTypeMap[referenceKey] = typeof(object);
                return referenceKey;
            }
        }
        
        /// <summary>
        /// Same as ResolvePropertyReference but with no name fallback: options the resolver can't
        /// turn into a type map to object.
        /// </summary>
        public string ResolveFieldReference(ArrayConstraints parameter, Dictionary<string, object> knownTypeMap)
        {
            if (parameter?.GetOptions() != null)
            {
                var schema = referenceResolver.ToTypeInfo(parameter.GetOptions());

                if (schema != null)
                {
                    return ResolveReference(schema, knownTypeMap);
                }
            }

            {
                var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                knownTypeMap[referenceKey] = typeof(object);
                return referenceKey;
            }
        }
        
        /// <summary>
        /// Dispatches on the reference kind and stores the resolved value under a new key; array
        /// and dictionary kinds recurse for their element or value first, so the element entry is
        /// added before the container entry.
        /// </summary>
        private string ResolveReference(Abstractions.ITypeReference schema, Dictionary<string, object> knownTypeMap)
        {
            switch (schema.Kind)
            {
                case TypeReferenceKind.ClrType:
                {
                    // A CLR type reference stores its target type directly.
                    var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                    knownTypeMap[referenceKey] = schema.TargetType;
                    return referenceKey;
                }

                case TypeReferenceKind.Reference:
                {
                    // A named reference stores its source value as is.
                    var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                    knownTypeMap[referenceKey] = schema.Source;
                    return referenceKey;
                }

                case TypeReferenceKind.Array:
                    // The element is resolved first, its stored value is read back, and the array
                    // is built from it according to its runtime type: a builder type reference
                    // goes through the store, a CLR type or string name goes straight to the
                    // definition, a name and descriptor pair uses its name, and anything else
                    // becomes an object array.
                    if (schema.Parent != null)
                    {
                        var nameKey = ResolveReference(schema.Parent, knownTypeMap);
                        var name = knownTypeMap[nameKey];
                        ArrayReference arrayType;
                        if (name is Builders.ITypeReference typeReference)
                        {
                            arrayType = contextStore.GetArrayType(currentDefinition, typeReference);
                        }
                        else if (name is Type clrType)
                        {
                            ((IArrayResolver<Definition>)currentDefinition).CreateArray(clrType, out arrayType);
                        }
                        else if (name is ValueTuple<string, TypeDescriptor> namedType)
                        {
                            ((IArrayResolver<Definition>)currentDefinition).CreateArray(namedType.Item1, out arrayType);
                        }
                        else if (name is string typeName)
                        {
                            ((IArrayResolver<Definition>)currentDefinition).CreateArray(typeName, out arrayType);
                        }
                        else
                        {
                            ((IArrayResolver<Definition>)currentDefinition).CreateArray(typeof(object), out arrayType);
                        }

                        // In an empty map, an array of a CLR type stores the element as "$ref0"
                        // and the array as "$ref1", returning "$ref1" with both entries left in
                        // the map.
                        var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                        knownTypeMap[referenceKey] = arrayType;
                        return referenceKey;
                    }

                    {
                        ((IArrayResolver<Definition>)currentDefinition).CreateArray(typeof(object), out var arrayType);
                        // An array with no element type becomes an object array stored under a
                        // "$unknown" key instead of a "$ref" key.
                        var unknownReferenceKey = string.Format("$unknown{0}", knownTypeMap.Count);
                        knownTypeMap[unknownReferenceKey] = arrayType;
                        return unknownReferenceKey;
                    }

                case TypeReferenceKind.Dictionary:
                    // Dictionary keys are always string; the value type is resolved recursively
                    // and dispatched the same way as array elements.
                    if (schema.Child != null)
                    {
                        var nameKey = ResolveReference(schema.Child, knownTypeMap);
                        var name = knownTypeMap[nameKey];
                        CodeTypeReference dictionaryType;
                        if (name is Builders.ITypeReference typeReference)
                        {
                            ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), typeReference, out dictionaryType);
                        }
                        else if (name is Type clrType)
                        {
                            ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), clrType, out dictionaryType);
                        }
                        else if (name is ValueTuple<string, TypeDescriptor> namedType)
                        {
                            ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), namedType.Item1, out dictionaryType);
                        }
                        else if (name is string typeName)
                        {
                            ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), typeName, out dictionaryType);
                        }
                        else
                        {
                            ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), typeof(object), out dictionaryType);
                        }

                        var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                        knownTypeMap[referenceKey] = dictionaryType;
                        return referenceKey;
                    }

                {
                    ((IDictionaryResolver<Definition>)currentDefinition).ResolveDictionary(typeof(string), typeof(object), out var dictionaryType);
                    // A dictionary with no value type becomes a string-to-object dictionary.
                    var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                    knownTypeMap[referenceKey] = dictionaryType;
                    return referenceKey;
                }

                case TypeReferenceKind.Literal:
                    // Literal text is returned as the key itself, and no map entry is added.
                    return schema.Text;

                default:
                {
                    // Any other kind maps to object.
                    var referenceKey = string.Format("$ref{0}", knownTypeMap.Count);
                    knownTypeMap[referenceKey] = typeof(object);
                    return referenceKey;
                }
            }
        }
    }
}
