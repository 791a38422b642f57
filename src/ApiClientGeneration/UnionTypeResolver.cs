/*
 * Turns the members of a composed schema into entries appended to two shared outputs. The first is
 * a list of type texts. The second is a dictionary mapping placeholder keys such as "$ref0" or
 * "$array1" to the CLR Type or type reference each key stands for. Members are matched against the
 * ContextStore's lookups, falling back to name variants from IReferenceResolver2, primitive CLR
 * types or the bare name. Array members need SetDefinition to have been called first; otherwise
 * InvalidOperationException is thrown. A member with schema [string, Pet] and empty outputs yields
 * types ["$ref0", "$ref1"] and objects {"$ref0": string, "$ref1": the registered Pet reference}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    class UnionTypeResolver : ISchemaMapper
    {
        /// <summary>
        /// Three lookups are read from it: typeByName, keyed by reference strings or names;
        /// nodeCache, keyed by the member schema node itself; and unionMembersC, whose values carry
        /// a type name in Item1.
        /// </summary>
        private ContextStore _registry;
        /// <summary>
        /// Supplies GetTypeName and GetSafeIdentifier, used to build extra spellings of a member
        /// name when a direct lookup fails.
        /// </summary>
        private IReferenceResolver2 _namingPolicy;
        /// <summary>
        /// Not set by the constructor, so it stays null until SetDefinition is called; every array
        /// branch throws while it is null.
        /// </summary>
        private Definition _definition;

        public UnionTypeResolver(
            ContextStore registry,
            IReferenceResolver2 namingPolicy)
        {
            // Neither argument is null-checked, so a null here surfaces only when a lookup or
            // naming call is made.
            _registry = registry;
            _namingPolicy = namingPolicy;
        }

        /// <summary>
        /// Must be called before AppendUnionMembers meets any array member. It can be called again
        /// to switch the Definition between runs.
        /// </summary>
        public void SetDefinition(Definition definition)
        {
            _definition = definition;
        }

        /// <summary>
        /// Members come from GetMetadataList() when it is non-empty and from GetEntries() otherwise; the two lists are
        /// never mixed. Null members of GetMetadataList() are skipped.
        /// </summary>
        public void AppendUnionMembers(SchemaDefinition schema, List<string> types, Dictionary<string, object> objects)
        {
            // If GetComposition returns null, neither branch runs and both outputs are left
            // untouched.
            if (schema.GetComposition()?.GetMetadataList() != null && schema.GetComposition().GetMetadataList().Any())
            {
                // Each non-null member appends exactly one entry to types, in member order, or
                // throws. Placeholders take their number from objects.Count at that moment, so
                // $ref and $array keys share one counter: a member list of [string, array] gives
                // "$ref0" and then "$array1".
                foreach (var mem in schema.GetComposition().GetMetadataList())
                {
                    if (mem != null)
                    {
                        // Members of Primitive kind never consult the registry; they map straight
                        // to a CLR type.
                        if (mem.GetKind() == SchemaKind.Primitive)
                        {
                            // The match ignores case, so "String" maps to string. "number" maps to
                            // int just as "integer" does, and any other name, or a null
                            // SourceName, maps to object.
                            var t = mem.SourceName?.ToLowerInvariant() switch
                            {
                                "string" => typeof(string),
                                "number" => typeof(int),
                                "integer" => typeof(int),
                                "boolean" => typeof(bool),
                                _ => typeof(object)
                            };
                            // The key is taken before the insert; with three entries already in
                            // objects, this becomes "$ref3".
                            var dis = $"$ref{objects.Count}";
                            types.Add(dis);
                            objects[dis] = t;
                        }
                        else if (mem.GetKind() == SchemaKind.Array && mem.GetArrayType() != null)
                        {
                            // Reached only for Array kind with a non-null array type. An Array
                            // member whose array type is null falls through to the named-reference
                            // branch below.
                            var of = mem.GetArrayType().GetOptions();
                            if (of != null)
                            {
                                // Filled by the DisplayName lookup or the SourceName lookups
                                // below; primitive item types skip it entirely.
                                Builders.ITypeReference ofSchema = null;

                                // Handle both FullReference and direct Reference cases
                                if (!string.IsNullOrEmpty(of.DisplayName) && _registry.typeByName.ContainsKey(of.DisplayName))
                                {
                                    // DisplayName is tried before the item kind is checked, so a
                                    // registered item wins even if it is Primitive.
                                    ofSchema = _registry.typeByName[of.DisplayName];
                                }
                                // Handle basic types
                                else if (of.GetKind() == SchemaKind.Primitive)
                                {
                                    // Uses the same case-insensitive mapping as top-level
                                    // primitives, so a "number" item becomes an int array.
                                    var itemType = of.SourceName?.ToLowerInvariant() switch
                                    {
                                        "string" => typeof(string),
                                        "number" => typeof(int),
                                        "integer" => typeof(int),
                                        "boolean" => typeof(bool),
                                        _ => typeof(object)
                                    };
                                    // The primitive case builds its array here and uses continue,
                                    // so it never reaches the ofSchema checks below.
                                    if (_definition != null)
                                    {
                                        ((IArrayResolver<Definition>)_definition).CreateArray(itemType, out var primitiveArrayType);
                                        // Uses the "$array" prefix but the same objects.Count
                                        // counter as the "$ref" keys.
                                        var definition = $"$array{objects.Count}";
                                        types.Add(definition);
                                        objects[definition] = primitiveArrayType;
                                        continue;
                                    }
                                    // Thrown before anything is appended for this member, but
                                    // entries from earlier members remain in both outputs.
                                    throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                }
                                // Handle direct references without FullReference
                                else if (!string.IsNullOrEmpty(of.SourceName))
                                {
                                    // Try different reference formats
                                    var referenceFormats = new[]
                                    {
                                            "#/components/schemas/" + of.SourceName,
                                            of.SourceName
                                    };
                                    // The prefixed "#/components/schemas/" form is tried before
                                    // the bare name, and the first key present wins.
                                    foreach (var refFormat in referenceFormats)
                                    {
                                        if (_registry.typeByName.ContainsKey(refFormat))
                                        {
                                            ofSchema = _registry.typeByName[refFormat];
                                            break;
                                        }
                                    }
                                }

                                // A registered item type becomes an array of that reference rather
                                // than an embedded copy.
                                if (ofSchema != null)
                                {
                                    // For complex types: create lazy reference instead of embedding
                                    if (_definition != null)
                                    {
                                        ((IArrayResolver<Definition>)_definition).CreateArray(ofSchema, out var lazyArrayType);
                                        // As in every array case, the key is fixed before the
                                        // insert, so it matches the count at that moment.
                                        var disArray = $"$array{objects.Count}";

                                        types.Add(disArray);
                                        objects[disArray] = lazyArrayType;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                    }
                                }
                                else if (of.GetArrayType() != null && of.GetArrayType().GetOptions() != null)
                                {
                                    // Inline array: array of array - create lazy array of object type
                                    if (_definition != null)
                                    {
                                        ((IArrayResolver<Definition>)_definition).CreateArray(typeof(object), out var objectArrayType);
                                        // An unregistered item that is itself an array with
                                        // options becomes an array of object; the inner item type
                                        // is not examined.
                                        var disArray = $"$array{objects.Count}";
                                        types.Add(disArray);
                                        objects[disArray] = objectArrayType;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                    }
                                }
                                else if (!string.IsNullOrEmpty(of.SourceName) && of.SourceName != "InlineMemberArray")
                                {
                                    // If it's a named type (like Issue.Any), treat it as a complex type reference
                                    
                                    if (of.SourceName.ToLowerInvariant() == "object")
                                    {
                                        // Handle object arrays properly
                                        if (_definition != null)
                                        {
                                            ((IArrayResolver<Definition>)_definition).CreateArray(typeof(object), out var objectArrayType);
                                            // This check ignores case, so "Object" or "OBJECT"
                                            // items also yield an array of object.
                                            var disArray = $"$array{objects.Count}";
                                            types.Add(disArray);
                                            objects[disArray] = objectArrayType;
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                        }
                                    }
                                    else
                                    {
                                        if (_definition != null)
                                        {
                                            ((IArrayResolver<Definition>)_definition).CreateArray(of.SourceName, out var namedArrayType);
                                            var disArray = $"$array{objects.Count}";
                                            types.Add(disArray);
                                            objects[disArray] = namedArrayType;
                                        }
                                        else
                                        {
                                            throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                        }
                                    }
                                }
                                else
                                {
                                    // Fallback: lazy array of object
                                    if (_definition != null)
                                    {
                                        ((IArrayResolver<Definition>)_definition).CreateArray(typeof(object), out var basicArrayType);
                                        // Reached when the item has no SourceName or its
                                        // SourceName is "InlineMemberArray"; the result is an
                                        // array of object.
                                        var disArray = $"$array{objects.Count}";
                                        types.Add(disArray);
                                        objects[disArray] = basicArrayType;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                    }
                                }
                            }
                            else
                            {
                                // Array with no items type - default to any[]
                                if (_definition != null)
                                {
                                    ((IArrayResolver<Definition>)_definition).CreateArray(typeof(object), out var anyArrayType);
                                    // An array whose array type has null options also becomes an
                                    // array of object.
                                    var disArray = $"$array{objects.Count}";

                                    types.Add(disArray);
                                    objects[disArray] = anyArrayType;
                                }
                                else
                                {
                                    throw new InvalidOperationException("Definition must be set to generate arrays in circular-safe union types");
                                }
                            }
                        }
                        else
                        {
                            // Prioritize FullReference over Reference for nested schemas
                            if (!string.IsNullOrEmpty(mem.DisplayName) && _registry.typeByName.ContainsKey(mem.DisplayName))
                            {
                                // A member whose DisplayName is a typeByName key gets a
                                // placeholder bound to that reference before any other lookup is
                                // tried.
                                var dIs = $"$ref{objects.Count}";
                                types.Add(dIs);
                                objects[dIs] = _registry.typeByName[mem.DisplayName];
                            }
                            else if (_registry.nodeCache.TryGetValue(mem, out var reg) &&
                                     reg.GetResolver() != null)
                            {
                                // The lookup uses the member node itself as the key, so only that
                                // exact node object matches, and only if it has a resolver.
                                var dIs = $"$ref{objects.Count}";
                                types.Add(dIs);
                                objects[dIs] = reg.GetResolver();
                            }
                            else if (!string.IsNullOrEmpty(mem.SourceName) ||
                                     !string.IsNullOrEmpty(mem.DisplayName))
                            {
                                // Marks whether the unionMembersC lookup or the typeByName lookups
                                // matched; if neither did, the name-based fallbacks further down
                                // run.
                                var found = false;

                                // Try full reference first - this is the most reliable
                                var existingTypeDecl = !string.IsNullOrEmpty(mem.DisplayName) &&
                                                       _registry.unionMembersC.ContainsKey(mem.DisplayName)
                                    ? _registry.unionMembersC[mem.DisplayName].Item1
                                    : null;
                                // An existing union declaration is added as plain type text, so it
                                // gets no placeholder and does not increase objects.Count.
                                if (existingTypeDecl != null)
                                {
                                    // Use the existing type declaration name to ensure correctness
                                    types.Add(existingTypeDecl);
                                    found = true;
                                }
                                else
                                {
                                    // Fallback to name-based detection with existing generated type declarations only
                                    var pascalName = !string.IsNullOrEmpty(mem.SourceName)
                                        ? _namingPolicy.GetTypeName(mem.SourceName)
                                        : null;

                                    // Try regular schema matching in _registry using FullReference
                                    Builders.ITypeReference attemptedMatch = null;

                                    // First try full reference match
                                    if (!string.IsNullOrEmpty(mem.DisplayName) &&
                                        _registry.typeByName.ContainsKey(mem.DisplayName))
                                    {
                                        attemptedMatch = _registry.typeByName[mem.DisplayName];
                                    }

                                    // Fallback to name-based matching if no full reference match
                                    if (attemptedMatch == null && !string.IsNullOrEmpty(mem.SourceName))
                                    {
                                        // The lookups run in this order: the prefixed reference,
                                        // the raw SourceName, then the policy's type name. A null
                                        // type name is filtered out by the Where below.
                                        var referenceFormats = new[]
                                        {
                                                                "#/components/schemas/" + mem.SourceName,
                                                                mem.SourceName,
                                                                pascalName
                                        };

                                        foreach (var refFormat in referenceFormats.Where(r =>
                                                     !string.IsNullOrEmpty(r)))
                                        {
                                            if (_registry.typeByName.ContainsKey(refFormat))
                                            {
                                                attemptedMatch = _registry.typeByName[refFormat];
                                                break;
                                            }
                                        }
                                    }

                                    // Last resort: generate name variants (for naming collision cases)
                                    if (attemptedMatch == null && !string.IsNullOrEmpty(mem.SourceName))
                                    {
                                        // Spellings tried as key suffixes when no exact key
                                        // exists, to catch names that differ only in casing or
                                        // safe-identifier form.
                                        var variants = new[]
                                        {
                                                                mem.SourceName,
                                                                mem.SourceName.ToLowerInvariant(),
                                                                _namingPolicy.GetTypeName(mem.SourceName),
                                                                _namingPolicy.GetSafeIdentifier(mem.SourceName)
                                        };

                                        foreach (var variant in variants)
                                        {
                                            // Matches any key ending in "/" plus the variant. For
                                            // example, "Pet" matches "#/components/schemas/Pet"
                                            // and also any other path ending in "/Pet"; the first
                                            // key the Keys enumeration yields is used.
                                            var schemaKey = _registry.typeByName.Keys
                                                .FirstOrDefault(k =>
                                                    k.EndsWith("/" + variant) ||
                                                    k.EndsWith("/schemas/" + variant) ||
                                                    k == "#/components/schemas/" + variant);

                                            if (schemaKey != null)
                                            {
                                                attemptedMatch = _registry.typeByName[schemaKey];
                                                break;
                                            }
                                        }
                                    }

                                    if (attemptedMatch != null)
                                    {
                                        // Unlike the union declaration above, a match here goes
                                        // through a placeholder, so the reference can be bound
                                        // later.
                                        var dIs = $"$ref{objects.Count}";
                                        types.Add(dIs);
                                        objects[dIs] = attemptedMatch;
                                        found = true;
                                    }
                                }

                                // Reached only when no lookup matched, so the member is written
                                // from its name alone.
                                if (!found)
                                {
                                    // Handle special browser API types first
                                    var browserType = mem.SourceName switch
                                    {
                                        "File" => typeof(object),
                                        "Blob" => typeof(object),
                                        "ArrayBuffer" => typeof(object),
                                        "FormData" => typeof(object),
                                        "object" => typeof(object),
                                        _ => (Type)null
                                    };

                                    // The switch is case-sensitive, so only the exact names File,
                                    // Blob, ArrayBuffer, FormData and lowercase object match here.
                                    if (browserType != null)
                                    {
                                        // Lowercase "object" is bound to typeof(object) through a
                                        // placeholder, while the browser names are written as bare
                                        // text.
                                        if (mem.SourceName?.ToLowerInvariant() == "object")
                                        {
                                            // Use $ref{} wrapper for object types to ensure import is generated
                                            var disObj = $"$ref{objects.Count}";
                                            types.Add(disObj);
                                            objects[disObj] = typeof(object);
                                        }
                                        else
                                        {
                                            // A browser type name adds nothing to objects, so it
                                            // does not advance the placeholder counter.
                                            types.Add(mem.SourceName);
                                        }
                                    }
                                    // Handle implicit unions (Inline union with Name but no Reference)
                                    else if (mem.GetKind() == SchemaKind.Union)
                                    {
                                        // This is an implicit union type reference
                                        // Create proper TypeScript union type reference using Union suffix
                                        var implicitUnionType = new
                                            { TypeName = mem.SourceName };
                                        // A name that does not already end in "Union" is
                                        // normalized by GetTypeName and then suffixed. For
                                        // example, "PetOrCat" becomes GetTypeName("PetOrCat") +
                                        // "Union", while "PetUnion" is kept as it is.
                                        if (!string.IsNullOrEmpty(implicitUnionType.TypeName) &&
                                            !implicitUnionType.TypeName.EndsWith("Union"))
                                        {
                                            // Apply Union suffix to properly reference the generated union type
                                            implicitUnionType = new
                                            {
                                                TypeName = _namingPolicy
                                                    .GetTypeName(
                                                        implicitUnionType.TypeName) + "Union"
                                            };
                                        }

                                        // Check if union is registered - if not, this might indicate forward declaration needed
                                        var unionExists = _registry.unionMembersC.Any(kvp =>
                                            kvp.Value.Item1 ==
                                            implicitUnionType.TypeName);

                                        if (unionExists)
                                        {
                                            types.Add(implicitUnionType.TypeName);
                                        }
                                        else
                                        {
                                            // Union could be forward referenced
                                            types.Add(implicitUnionType.TypeName);
                                        }
                                    }
                                    else if (mem.SourceName?.ToLowerInvariant() == "object")
                                    {
                                        // Use $ref{} wrapper for object types to ensure import is generated
                                        var disObj2 = $"$ref{objects.Count}";
                                        // Catches casings such as "Object" or "OBJECT" that the
                                        // case-sensitive switch above missed.
                                        types.Add(disObj2);
                                        objects[disObj2] = typeof(object);
                                    }
                                    else
                                    {
                                        // Any other unmatched name is written as bare type text,
                                        // with no entry in objects.
                                        types.Add(mem.SourceName);
                                    }
                                }
                            }
                            else
                            {
                                // Default to unknown for unnamed types
                                var dIs = $"$ref{objects.Count}";
                                // A member with neither a SourceName nor a DisplayName is bound to
                                // object through a placeholder.
                                types.Add(dIs);
                                objects[dIs] = typeof(object);
                            }
                        }
                    }
                }
            }
            else if (schema.GetComposition()?.GetEntries() != null)
            {
                // Handle explicit union types - ensure all types are properly defined
                foreach (var v in schema.GetComposition().GetEntries())
                {
                    // Entries with an empty GetName() are skipped and add nothing.
                    if (!string.IsNullOrEmpty(v.GetName()))
                    {
                        var pascalName = _namingPolicy.GetTypeName(v.GetName());

                        // Try multiple matching strategies for union types
                        Builders.ITypeReference schema2 = null;

                        // Try full reference first
                        if (!string.IsNullOrEmpty(v.GetValue()) && _registry.typeByName.ContainsKey(v.GetValue()))
                        {
                            // GetValue is treated as a full reference key and tried first. If that
                            // fails, the name is tried with the "#/components/schemas/" prefix;
                            // the bare name is not tried on its own here.
                            schema2 = _registry.typeByName[v.GetValue()];
                        }
                        // Try with components/schemas prefix
                        else if (_registry.typeByName.ContainsKey("#/components/schemas/" + v.GetName()))
                        {
                            schema2 = _registry.typeByName["#/components/schemas/" + v.GetName()];
                        }

                        // A registered entry is bound through a "$ref" placeholder, numbered like
                        // the members above.
                        if (schema2 != null)
                        {
                            var dIs = $"$ref{objects.Count}";
                            types.Add(dIs);
                            objects[dIs] = schema2;
                        }
                        else
                        {
                            // Handle primitive types in union references
                            var primitiveType = v.GetName()?.ToLowerInvariant() switch
                            {
                                "string" => typeof(string),
                                "number" => typeof(int),
                                "integer" => typeof(int),
                                "boolean" => typeof(bool),
                                _ => null
                            };

                            // Unlike the member mapping, unknown names map to null here, so they
                            // are not turned into object. Those names are then checked
                            // case-sensitively against File, Blob, ArrayBuffer and FormData, and
                            // anything else throws. Entries processed before the throw stay in
                            // types and objects.
                            if (primitiveType != null)
                            {
                                // For example, an entry named "Integer" becomes a placeholder
                                // bound to int.
                                var dIs = $"$ref{objects.Count}";
                                types.Add(dIs);
                                objects[dIs] = primitiveType;
                            }
                            else if (new[] { "File", "Blob", "ArrayBuffer", "FormData" }.Contains(v.GetName()))
                            {
                                // Browser API types (File, Blob, etc.) - just add the type name
                                // These types are expected to be available in the environment
                                types.Add(v.GetName());
                            }
                            else
                            {
                                // Type not found - throw exception to prevent invalid union with missing imports
                                throw new InvalidOperationException(
                                    $"Type '{v.GetName()}' (FullReference: '{v.GetValue()}') is not registered. This will cause missing imports. Ensure all types are properly registered before generating union types.");
                            }
                        }
                    }
                }
            }
        }
    }
}
