/*
 * Turns schema definitions into type text for generated code: each ResolveDataTypeName overload
 * returns a string holding placeholders such as "$type", "$arrayType", "$dictType" or "$propN",
 * plus a config action that, when run against an IValueWriter, supplies the value for each
 * placeholder. The public overload sends arrays and dictionaries to the private overloads, which
 * call each other for nested arrays and dictionaries. Nested results are unpacked by running the
 * inner config into an ArgumentCollector and reading back the recorded value, which is then
 * wrapped by the store or the builder. Named schemas are looked up in the store's typeByName map,
 * and primitives go through the type mapper.
 */
#nullable enable
using Abstractions;
using App.Codegen;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;
using ITypeReference = Builders.ITypeReference;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiClientGeneration
{
    /// <summary>
    /// Delegate factories - resolve schema definitions to type names and template configurations.
    /// </summary>
    class PathParser : IPathParser
    {
        /// <summary>
        /// Supplies the typeByName lookup for named schemas and GetArrayType for building array
        /// types from element types.
        /// </summary>
        readonly ContextStore _resolver;
        /// <summary>
        /// Maps primitive schemas to a concrete type; a null result makes the callers here fall
        /// through to their later cases.
        /// </summary>
        readonly TypeMapper _modelResolver;

        public PathParser(ContextStore resolver, TypeMapper modelResolver)
        {
            _resolver = resolver;
            _modelResolver = modelResolver;
        }

        /// <summary>
        /// Delegate #1: Resolve a schema definition to a type name or placeholder expression.
        /// Handles: arrays, dictionaries, primitives and named schema types.
        /// Returns null when the type cannot be resolved.
        /// </summary>
        public string? ResolveDataTypeName(
            Definition builder, 
            SchemaDefinition type, 
            out Action<IValueWriter>? templateConfig)
        {
            // Cleared first so every null return also leaves the caller with a null config.
            templateConfig = null;

            // Handle null TypeReference
            if (type == null)
            {
                return null;
            }

            // Handle array schemas - resolve in place
            if (type.GetKind() == SchemaKind.Array && type.GetArrayType() != null)
            {
                // An array schema with no array type skips this branch, and of the later checks
                // only the DisplayName lookup can still match it.
                return ResolveDataTypeName(builder, type.GetArrayType(), out templateConfig);
            }

            // Handle dictionary schemas - resolve in place
            if(type.GetKind() == SchemaKind.Dictionary && type.GetDictionary() != null)
            {
                // The dictionary overload never returns null, so a dictionary schema with a value
                // here always yields "$dictType".
                return ResolveDataTypeName(builder, type.GetDictionary(), out templateConfig);
            }


            // Handle primitives - e.g., string, number, boolean
            if (type.GetKind() == SchemaKind.Primitive)
            {
                // If the mapper returns null, the schema is still tried by DisplayName below
                // before null is returned.
                var primitiveType = _modelResolver.ConvertSchemaType(type);
                if (primitiveType != null)
                {
                    // The config writes the mapped type into the "$type" placeholder, so the
                    // writer emits the correct type text for it.
                    templateConfig = tc => {
                        tc.AddPlaceholder("$type", primitiveType);
                    };
                    return "$type";
                }
            }

            // Reference to a named schema type
            if (!string.IsNullOrEmpty(type.DisplayName) && _resolver.typeByName.ContainsKey(type.DisplayName))
            {
                // Example: a schema whose DisplayName is a key in typeByName returns "$type", and
                // running the config writes that key's stored type under "$type".
                var schemaType = _resolver.typeByName[type.DisplayName];
                templateConfig = tc => {
                    tc.AddPlaceholder("$type", schemaType);
                };
                return "$type";
            }

            // Unknown/unresolved type - return null for static fallback
            return null;
        }

        /// <summary>
        /// Delegate #2: Resolve array types by item type.
        /// </summary>
        string? ResolveDataTypeName(
            Definition builder, 
            ArrayConstraints schema, 
            out Action<IValueWriter>? templateConfig)
        {            
            // Cleared first so the null returns below leave no config; every non-null return sets
            // one.
            templateConfig = null;

            if(schema?.GetOptions() == null)
            {
                return null;
            }

            // The item schema decides the element type; the branches below are tried in order and
            // the first that resolves wins.
            var item = schema.GetOptions();

            // Recursively resolve nested array items
            if (item.GetKind() == SchemaKind.Array 
                    && item.GetArrayType() != null
                    && ResolveDataTypeName(builder, item.GetArrayType(), out var c1) != null
                    && c1 != null)
            {
                // Runs the inner config into a collector to read back what it wrote; each config
                // from these overloads writes exactly one placeholder, so the first entry is that
                // value.
                var config = new ArgumentCollector();
                c1(config);

                // If the inner value is not an ArrayReference, this branch is abandoned and the
                // item is tried against the later checks.
                var innerType = config.Entries.Values.FirstOrDefault() as ArrayReference;

                if (innerType != null)
                {
                    // The store builds the returned array type from the inner array type read back
                    // above.
                    var arrayType = _resolver.GetArrayType(builder, innerType);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$arrayType", arrayType);
                    };
                    return "$arrayType";
                }
            }
            // Recursively resolve dictionary items
            if (item.GetKind() == SchemaKind.Dictionary 
                && item.GetDictionary() != null
                && ResolveDataTypeName(builder, item.GetDictionary(), out var c2) != null
                && c2 != null)
            {
                // The dictionary overload always returns "$dictType" with a config, so this branch
                // is entered for any item that has a dictionary; only the cast below can reject
                // it.
                var config = new ArgumentCollector();
                c2(config);

                // The value is taken as a CodeTypeReference here, unlike the ArrayReference cast
                // used for nested arrays.
                var innerType = config.Entries.Values.FirstOrDefault() as CodeTypeReference;
                

                if (innerType != null)
                {
                    // The resolved dictionary type becomes the element type of the returned array
                    // type.
                    var arrayType = _resolver.GetArrayType(builder, innerType);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$arrayType", arrayType);
                    };
                    return "$arrayType";
                }
            }


            // Handle primitive item types
            if (item.GetKind() == SchemaKind.Primitive)
            {
                // Primitive element arrays are built by the builder's CreateArray rather than the
                // store's GetArrayType used for named and nested items.
                var primitiveType = _modelResolver.ConvertSchemaType(item);
                if (primitiveType != null)
                {
                    ((IArrayResolver<Definition>)builder).CreateArray(primitiveType, out var primitiveArray);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$arrayType", primitiveArray);
                    };
                    return "$arrayType";
                }
            }

            // Handle named schema items  
            if (!string.IsNullOrEmpty(item.DisplayName) && _resolver.typeByName.ContainsKey(item.DisplayName))
            {
                // Example: items naming a type in typeByName return "$arrayType", with the config
                // writing the store's array type of that named type.
                var itemType = _resolver.typeByName[item.DisplayName];
                var namedArray = _resolver.GetArrayType(builder, itemType);
                templateConfig = tc => {
                    tc.AddPlaceholder("$arrayType", namedArray);
                };
                return "$arrayType";
            }

            // Unknown array item type
            return null;
        }

        /// <summary>
        /// Delegate #3: Resolve dictionary types, keyed by string.
        /// </summary>
        string? ResolveDataTypeName(
            Definition builder, 
            SchemaContext additionalProperties, 
            out Action<IValueWriter>? templateConfig)
        {
            // Every path below sets a config and returns "$dictType", so this overload never
            // returns null, and keys are always string; a missing value schema yields string to
            // object.
            templateConfig = null;

            // Null check - dictionary with no value schema
            if (additionalProperties?.GetSchema() == null)
            {
                ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), typeof(object), out var anyType);
                templateConfig = tc => {
                    tc.AddPlaceholder("$dictType", anyType);
                };
                return "$dictType";
            }
            
            // Value schema cases are tried in order: array, nested dictionary, primitive, named,
            // object, source-name lookup, then the object fallback.
            var typeRef = additionalProperties.GetSchema();
                
            // Handle array values
            if (typeRef.GetKind() == SchemaKind.Array 
                    && typeRef.GetArrayType() != null
                    && ResolveDataTypeName(builder, typeRef.GetArrayType(), out var dictT) != null
                    && dictT != null)
            {
                // As in the array overload, the inner config is run into a collector and its
                // single "$arrayType" value becomes the dictionary's value type.
                var config = new ArgumentCollector();
                dictT(config);

                // A value that is not an ArrayReference falls through to the later cases.
                var innerType = config.Entries.Values.FirstOrDefault() as ArrayReference;

                if (innerType != null)
                {
                    ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), innerType, out var arrayValueType);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$dictType", arrayValueType);
                    };
                    return "$dictType";
                }
            }

            // Handle nested dictionary values
            if (typeRef.GetKind() == SchemaKind.Dictionary 
                    && typeRef.GetDictionary() != null
                    && ResolveDataTypeName(builder, typeRef.GetDictionary(), out var nestedT) != null
                    && nestedT != null)
            {
                // Running the nested config yields the inner "$dictType" value, giving
                // string-keyed dictionaries whose values are dictionaries.
                var config = new ArgumentCollector();
                nestedT(config);

                var innerType = config.Entries.Values.FirstOrDefault() as CodeTypeReference;

                if (innerType != null)
                {
                    ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), innerType, out var nestedValueType);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$dictType", nestedValueType);
                    };
                    return "$dictType";
                }
            }
               
            // Handle primitive values (e.g., Dictionary<string, string>)
            if (typeRef.GetKind() == SchemaKind.Primitive)
            {
                // A primitive the mapper cannot convert falls through to the named and source-name
                // checks.
                var componentType = _modelResolver.ConvertSchemaType(typeRef);
                if (componentType != null)
                {
                    ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), componentType, out var primitiveValueType);
                    templateConfig = tc => {
                        tc.AddPlaceholder("$dictType", primitiveValueType);
                    };
                    return "$dictType";
                }
            }
                   
            // Handle named schema values  
            if (!string.IsNullOrEmpty(typeRef.DisplayName) && _resolver.typeByName.ContainsKey(typeRef.DisplayName))
            {
                // Because this DisplayName lookup comes before the object check, an object schema
                // registered by name maps to its named type rather than to object.
                var dictType = _resolver.typeByName[typeRef.DisplayName];
                ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), dictType, out var namedValueType);
                templateConfig = tc => {
                    tc.AddPlaceholder("$dictType", namedValueType);
                };
                return "$dictType";
            }

            // Handle object values
            if (typeRef.GetKind() == SchemaKind.Object && typeRef.GetObjectType() != null)
            {
                ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), typeof(object), out var objectValueType);
                // An object schema with an inline object type still maps to object values; its
                // properties are not resolved here.
                templateConfig = tc => {
                    tc.AddPlaceholder("$dictType", objectValueType);
                };
                return "$dictType";
            }

            // Handle referenced schema by its source name
            if ( !string.IsNullOrEmpty(typeRef.SourceName) )
            {
                // Try to find as a top-level schema
                var schemaName = typeRef.SourceName;
                // Two keys are tried, the prefixed component path first; example: SourceName "Pet"
                // checks "#/components/schemas/Pet", then "Pet", and uses the first one present in
                // typeByName.
                var searchKeys = new[]
                {
                    "#/components/schemas/" + schemaName,
                    schemaName
                };

                foreach (var key in searchKeys)
                {
                    if (_resolver.typeByName.ContainsKey(key))
                    {
                        var dictResolved = _resolver.typeByName[key];
                        ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), dictResolved, out var referencedValueType);
                        templateConfig = tc => {
                            tc.AddPlaceholder("$dictType", referencedValueType);
                        };
                        return "$dictType";
                    }
                }
            }

            // Default to object - Dictionary<string, object>
            ((IDictionaryResolver<Definition>)builder).ResolveDictionary(typeof(string), typeof(object), out var fallbackType);
            // Reached when nothing matched, including a source name found under neither key.
            templateConfig = tc => {
                tc.AddPlaceholder("$dictType", fallbackType);
            };
            return "$dictType";
        }

        string? ResolveDataTypeName(
            Definition builder, 
            ObjectSchema inlineObject, 
            out Action<IValueWriter>? templateConfig)
        {
            // Builds an inline object type literal whose property types are numbered "$propN"
            // placeholders, gathered in propConfigs and written together by one config.
            templateConfig = null;

            if (inlineObject?.ColumnFormats == null || !inlineObject.ColumnFormats.Any())
            {
                // A missing or empty property map still returns a non-null, no-op config with the
                // literal "{}".
                templateConfig = tc => { };
                return "{}";
            }

            // propList holds the rendered "name: type" parts, and propConfigs maps each "$propN"
            // placeholder to its value.
            var propList = new List<string>();
            var propConfigs = new Dictionary<string, object>();
            // Incremented on each new placeholder so numbers stay unique across all properties,
            // including several values taken from one array property.
            int propIndex = 0;

            foreach (var prop in inlineObject.ColumnFormats)
            {
                string propName = prop.Key;
                var propSchema = prop.Value;
                // A property name absent from HiddenColumns gets a "?" suffix; a name listed there
                // gets none.
                string optional = !inlineObject.HiddenColumns.Contains(propName) ? "?" : "";

                // A property with no primary schema, or one that no branch resolves, falls through
                // to the object fallback below.
                if (propSchema.GetPrimary() != null)
                {
                    var propType = propSchema.GetPrimary();
                    
                    // Primitive with a mapped type
                    if (propType.GetKind() == SchemaKind.Primitive)
                    {
                        var primitiveType = _modelResolver.ConvertSchemaType(propType);
                        if (primitiveType != null)
                        {
                            string propTypeVar = $"$prop{propIndex++}";
                            propConfigs[propTypeVar] = primitiveType;
                            propList.Add($"{propName}{optional}: {propTypeVar}");
                            continue;
                        }
                    }

                    // Array within property
                    if (propType.GetKind() == SchemaKind.Array 
                            && propType.GetArrayType() != null)
                    {
                        // Array properties reuse the array overload, whose result names its
                        // placeholder "$arrayType".
                        var propRef = ResolveDataTypeName(builder, propType.GetArrayType(), out var itemConfig);
                        if (propRef != null)
                        {
                            // Capture the configured values and give each a unique placeholder
                            if (itemConfig != null && propRef.Contains("$"))
                            {
                                // Placeholders are renamed because every array property would
                                // otherwise use "$arrayType", and a single merged config would
                                // keep only the last property's value.
                                var collector = new ArgumentCollector();
                                itemConfig(collector);
                                
                                // Replace placeholders with unique property placeholders
                                string processedPropRef = propRef;
                                // Only Type and ITypeReference values are renamed and carried into
                                // propConfigs; any other value is not carried over and its
                                // placeholder text is left as returned.
                                foreach (var kvp in collector.Entries)
                                {
                                    string placeholder = kvp.Key;
                                    object value = kvp.Value;
                                    
                                    if (value is Type tVal)
                                    {
                                        // Create unique placeholder for this type
                                        string uniquePropVar = $"$prop{propIndex++}";
                                        propConfigs[uniquePropVar] = tVal;
                                        // Plain string replace; example: "$arrayType" with
                                        // propIndex 2 becomes "$prop2".
                                        processedPropRef = processedPropRef.Replace(placeholder, uniquePropVar);
                                    }
                                    else if (value is ITypeReference nameExpr)
                                    {
                                        // Create unique placeholder for this reference
                                        string uniquePropVar = $"$prop{propIndex++}";
                                        propConfigs[uniquePropVar] = nameExpr;
                                        processedPropRef = processedPropRef.Replace(placeholder, uniquePropVar);
                                    }
                                }
                                
                                propList.Add($"{propName}{optional}: {processedPropRef}");
                            }
                            else
                            {
                                // Without a config or a placeholder, the returned text is used as
                                // it is.
                                propList.Add($"{propName}{optional}: {propRef}");
                            }
                            continue;
                        }
                    }

                    // Named schema types
                    if (!string.IsNullOrEmpty(propType.DisplayName) && _resolver.typeByName.ContainsKey(propType.DisplayName))
                    {
                        var componentType = _resolver.typeByName[propType.DisplayName];
                        string propTypeVar = $"$prop{propIndex++}";
                        propConfigs[propTypeVar] = componentType;
                        propList.Add($"{propName}{optional}: {propTypeVar}");
                        continue;
                    }
                }

                // Fallback to object
                {
                    // The fallback writes object as the property type, so every property appears
                    // in the literal even when unresolved.
                    string propTypeVar = $"$prop{propIndex++}";
                    propConfigs[propTypeVar] = typeof(object);
                    propList.Add($"{propName}{optional}: {propTypeVar}");
                }                    
            }

            // The config writes each stored value through the overload matching its kind; values
            // that are neither Type nor ITypeReference are skipped.
            if (propConfigs.Any())
            {
                // The lambda captures propConfigs itself, so it writes whatever the dictionary
                // holds when it runs.
                templateConfig = tc => {
                    foreach (var entry in propConfigs)
                    {
                        if (entry.Value is Type t)
                        {
                            tc.AddPlaceholder(entry.Key, t);
                        }
                        else if (entry.Value is ITypeReference reference)
                        {
                            tc.AddPlaceholder(entry.Key, reference);
                        }
                    }
                };
            }
            else
            {
                templateConfig = tc => { };
            }

            // Example: "id" listed in HiddenColumns and "name" not listed, both mapped primitives,
            // give "{ id: $prop0; name?: $prop1 }".
            return "{ " + string.Join("; ", propList) + " }";

        }

        /// <summary>
        /// Collects the values written by a template configuration.
        /// </summary>
        private class ArgumentCollector : IValueWriter
        {
            /// <summary>
            /// Keyed by placeholder name; writing the same name again replaces the earlier value.
            /// </summary>
            private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

            public Dictionary<string, object> Entries => _entries;

            /// <summary>
            /// Every overload stores the value under its name and returns this for chaining;
            /// callbacks are accepted but never invoked.
            /// </summary>
            public IValueWriter AddPlaceholder(string name, Type type)
            {
                Entries[name] = type;
                return this;
            }

            public IValueWriter AddPlaceholder(string name, Type type, Action<string> callback)
            {
                Entries[name] = type;
                return this;
            }

            public IValueWriter AddPlaceholder(string name, ITypeReference reference)
            {
                Entries[name] = reference;
                return this;
            }

            public IValueWriter AddPlaceholder(string name, ITypeReference reference, Action<string> callback)
            {
                Entries[name] = reference;
                return this;
            }

            public IValueWriter AddPlaceholder(string name, ExtensionResult extension)
            {
                Entries[name] = extension;
                return this;
            }

            public IValueWriter AddPlaceholder(string name, ExtensionResult extension, Action<string> callback)
            {
                Entries[name] = extension;
                return this;
            }

            /// <summary>
            /// Stores the string itself; the custom file descriptors are dropped.
            /// </summary>
            public IValueWriter AddPlaceholder(string name, string value, params TypeDescriptor[] customFiles)
            {
                Entries[name] = value;
                return this;
            }

            /// <summary>
            /// The factory is stored, not invoked.
            /// </summary>
            public IValueWriter AddPlaceholder(string name, Func<string> factory)
            {
                Entries[name] = factory;
                return this;
            }
        }
    }
}
