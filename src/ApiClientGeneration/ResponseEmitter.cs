/*
 * Writes union type declarations for extracted types and helper type declarations for a plan. For
 * a normal extracted type, each entry reference becomes either literal text or a placeholder key
 * such as "$ref0". The options provider joins these into a union, and each placeholder is then
 * bound to its type reference, extension result or CLR type. Inline types take a separate path
 * that notes a circular reference and lets the schema mapper supply the members. BindOutput should
 * run first, since array and dictionary references need the bound definition and otherwise fall
 * back to object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiClientGeneration
{
    internal class ResponseEmitter : Abstractions.ITypeEmitter
    {
        public ResponseEmitter(App.Files.ISchemaMapper mapper, Abstractions.IEmitOptionsProvider provider)
        {
            schemaMapper = mapper;
            optionsProvider = provider;
        }

        /// <summary>
        /// Passes the same target to the schema mapper so both emit into one definition.
        /// </summary>
        public void BindOutput(App.Codegen.Definition target)
        {
            definition = target;
            schemaMapper.SetDefinition(target);
        }

        public bool WriteReferenced(Builders.IEmitArgs args, Abstractions.IExtractedType extracted)
        {
            // Maps placeholder keys to values; its Count at insertion time gives each new key its
            // number.
            var references = new Dictionary<string, object>();
            if (extracted.ReadIsInline())
            {
                return WriteCircular(args, extracted);
            }

            var names = new List<string>();
            // Duplicate names are collapsed, but HashSet enumeration order is unspecified, so
            // union member order need not follow entry order.
            var uniqueNames = new HashSet<string>();
            foreach (var reference in extracted.ReadEntries())
            {
                var name = ResolveReference(reference, references);
                // Empty results, such as a literal with no text, are left out of the union.
                if (!string.IsNullOrEmpty(name))
                {
                    uniqueNames.Add(name);
                }
            }

            names.AddRange(uniqueNames);
            // With no names nothing is added and false is returned.
            if (names.Any())
            {
                var typeText = optionsProvider.WriteUnionDeclaration(extracted.ReadName(), names);
                // With no placeholders, for example when every entry is a literal, the text is
                // added without a binding callback.
                if (references.Any())
                {
                    args.Add(typeText, writer =>
                    {
                        foreach (var kvp in references)
                        {
                            // Each value is bound by the first of these three type checks it
                            // matches; a value matching none gets no placeholder.
                            if (kvp.Value is Builders.ITypeReference)
                            {
                                writer.AddPlaceholder(kvp.Key, (Builders.ITypeReference) kvp.Value);
                            }
                            else if (kvp.Value is Builders.ExtensionResult)
                            {
                                writer.AddPlaceholder(kvp.Key, (Builders.ExtensionResult) kvp.Value);
                            }
                            else if (kvp.Value is Type)
                            {
                                writer.AddPlaceholder(kvp.Key, (Type) kvp.Value);
                            }
                        }
                    });
                }
                else
                {
                    args.Add(typeText);
                }

                return true;
            }

            return false;
        }

        public void WriteSchema(App.OpenApi.Models.ExtractedItem item, Abstractions.PlanResult plan)
        {
            // A plan with no flags adds nothing to the item.
            if (!plan.GetFlags().Any())
            {
                return;
            }

            item.Configure((Builders.IEmitArgs args) =>
            {
                // Each flag contributes every declaration line the provider returns for it, in
                // flag order.
                foreach (var kind in plan.GetFlags())
                {
                    foreach (var line in optionsProvider.GetHelperTypeDeclarations(kind))
                    {
                        args.Add(line);
                    }
                }
            });
        }

        private string ResolveReference(Abstractions.ITypeReference reference, Dictionary<string, object> references)
        {
            // Each non-literal case stores a value under a fresh key and returns that key for the
            // union text. The number is the dictionary size before insertion, so the third stored
            // value gets $ref2.
            switch (reference.Kind)
            {
                case Abstractions.TypeReferenceKind.Reference:
                {
                    var sourceKey = string.Format("$ref{0}", references.Count);
                    references[sourceKey] = reference.Source;
                    return sourceKey;
                }
                case Abstractions.TypeReferenceKind.Extension:
                {
                    var modeKey = string.Format("$ref{0}", references.Count);
                    references[modeKey] = reference.Mode;
                    return modeKey;
                }
                case Abstractions.TypeReferenceKind.ClrType:
                {
                    var typeKey = string.Format("$ref{0}", references.Count);
                    references[typeKey] = reference.TargetType;
                    return typeKey;
                }
                case Abstractions.TypeReferenceKind.Array:
                {
                    // The element is resolved first under its own key. With an empty dictionary,
                    // an array of a Pet reference stores $ref0 for Pet and then $array1 for the
                    // array.
                    if (reference.Parent != null && definition != null)
                    {
                        var elementKey = ResolveReference(reference.Parent, references);
                        // A literal element returns text rather than a key, so this lookup
                        // normally fails and the array falls through to the object fallback below.
                        if (references.TryGetValue(elementKey, out var element))
                        {
                            Builders.ArrayReference arrayReference;
                            if (element is Builders.ITypeReference elementReference)
                            {
                                definition.CreateArray(elementReference, out arrayReference);
                            }
                            else if (element is Type elementType)
                            {
                                definition.CreateArray(elementType, out arrayReference);
                            }
                            else
                            {
                                // Element values matching neither check give an object array.
                                definition.CreateArray(typeof(object), out arrayReference);
                            }

                            var arrayKey = string.Format("$array{0}", references.Count);
                            references[arrayKey] = arrayReference;
                            return arrayKey;
                        }
                    }

                    // Without a bound definition no array can be built, so the key maps straight
                    // to typeof(object).
                    if (definition != null)
                    {
                        definition.CreateArray(typeof(object), out Builders.ArrayReference fallbackArray);
                        var unknownArrayKey = string.Format("$unknown{0}", references.Count);
                        references[unknownArrayKey] = fallbackArray;
                        return unknownArrayKey;
                    }

                    var objectArrayKey = string.Format("$unknown{0}", references.Count);
                    references[objectArrayKey] = typeof(object);
                    return objectArrayKey;
                }
                case Abstractions.TypeReferenceKind.Dictionary:
                {
                    // Dictionaries always get string keys; only the value type follows the child
                    // reference, which is resolved like an array element.
                    if (reference.Child != null && definition != null)
                    {
                        var valueKey = ResolveReference(reference.Child, references);
                        if (references.TryGetValue(valueKey, out var value))
                        {
                            Builders.CodeTypeReference dictionaryReference;
                            if (value is Builders.ITypeReference valueReference)
                            {
                                definition.ResolveDictionary(typeof(string), valueReference, out dictionaryReference);
                            }
                            else if (value is Type valueType)
                            {
                                definition.ResolveDictionary(typeof(string), valueType, out dictionaryReference);
                            }
                            else
                            {
                                definition.ResolveDictionary(typeof(string), typeof(object), out dictionaryReference);
                            }

                            var dictionaryKey = string.Format("$dict{0}", references.Count);
                            references[dictionaryKey] = dictionaryReference;
                            return dictionaryKey;
                        }
                    }

                    if (definition != null)
                    {
                        definition.ResolveDictionary(typeof(string), typeof(object), out Builders.CodeTypeReference fallbackDictionary);
                        var unknownDictionaryKey = string.Format("$unknown{0}", references.Count);
                        references[unknownDictionaryKey] = fallbackDictionary;
                        return unknownDictionaryKey;
                    }

                    var objectDictionaryKey = string.Format("$unknown{0}", references.Count);
                    references[objectDictionaryKey] = typeof(object);
                    return objectDictionaryKey;
                }
                case Abstractions.TypeReferenceKind.Literal:
                    // Literal text goes into the union as written and stores no placeholder.
                    return reference.Text;
                default:
                {
                    // Any other kind becomes an object placeholder.
                    var defaultKey = string.Format("$ref{0}", references.Count);
                    references[defaultKey] = typeof(object);
                    return defaultKey;
                }
            }
        }

        /// <summary>
        /// A comment naming the type is added first, even when no members follow and false is
        /// returned.
        /// </summary>
        private bool WriteCircular(Builders.IEmitArgs args, Abstractions.IExtractedType extracted)
        {
            var circularReferences = new Dictionary<string, object>();
            args.Add(optionsProvider.FormatComment("Circular reference detected in " + extracted.ReadName()));
            var names = new List<string>();
            // The mapper fills names and placeholders from the stored definition rather than from
            // the entry list; the rest mirrors WriteReferenced.
            schemaMapper.AppendUnionMembers(extracted.ReadDefinition(), names, circularReferences);
            if (names.Any())
            {
                var typeText = optionsProvider.WriteUnionDeclaration(extracted.ReadName(), names);
                if (circularReferences.Any())
                {
                    args.Add(typeText, writer =>
                    {
                        foreach (var kvp in circularReferences)
                        {
                            if (kvp.Value is Builders.ITypeReference)
                            {
                                writer.AddPlaceholder(kvp.Key, (Builders.ITypeReference) kvp.Value);
                            }
                            else if (kvp.Value is Builders.ExtensionResult)
                            {
                                writer.AddPlaceholder(kvp.Key, (Builders.ExtensionResult) kvp.Value);
                            }
                            else if (kvp.Value is Type)
                            {
                                writer.AddPlaceholder(kvp.Key, (Type) kvp.Value);
                            }
                        }
                    });
                }
                else
                {
                    args.Add(typeText);
                }

                return true;
            }

            return false;
        }

        private readonly App.Files.ISchemaMapper schemaMapper;
        private readonly Abstractions.IEmitOptionsProvider optionsProvider;
        /// <summary>
        /// Null until BindOutput runs; ResolveReference checks it before building arrays or
        /// dictionaries.
        /// </summary>
        private App.Codegen.Definition definition;
    }
}
