/*
 * Adds one dictionary-typed member per call to an ISchemaWriter, describing a schema property's
 * map of string keys to values. EmitDictionaryProperty sends a property to AddDictionaryProperty
 * when it carries tertiary type info, otherwise to AddDynamicTypeProperty when it has notes, and
 * throws when it has neither. AddDictionaryProperty picks the value type by trying the branches in
 * a fixed order: open object, a known type reference, a union entry, an alias entry, a primitive,
 * and last a PascalCased owner script name. Dictionary references are built by casting the held
 * Definition to IDictionaryResolver<Definition>. The union and alias branches write into
 * processed-name sets that the caller owns and reads.
 */
using System;
using System.Collections.Generic;
using App.Codegen;
using App.Files;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Holds its collaborators for its whole life and keeps no per-property state, so one instance
    /// can serve many properties.
    /// </summary>
    internal class DictionaryPropertyEmitter : IPropertyEmitter
    {
        private readonly Func<SchemaContext, Dictionary<string, object>, string> _getDictionaryValueTypeExpression;
        /// <summary>
        /// Used only for primitive value kinds; when it returns null, no member is added for the
        /// property.
        /// </summary>
        private readonly Func<SchemaDefinition, Type> _getPrimitiveType;
        /// <summary>
        /// Used only on the notes path; a result of "dictionary" is handled there as a special
        /// case.
        /// </summary>
        private readonly Func<string, string> _mapPrimitiveTypeName;
        /// <summary>
        /// Keyed by the first element of a union entry's tuple, not by the schema type name used to
        /// find that entry.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ITypeReference> _unionTypeReferences;
        /// <summary>
        /// Keyed the same way as the union map, by the first tuple element of an alias entry.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ITypeReference> _aliasTypeReferences;
        private readonly Definition _definition;
        private readonly INullablePropertyHelper _nullablePropertyHelper;

        public DictionaryPropertyEmitter(
            Func<SchemaContext, Dictionary<string, object>, string> getDictionaryValueTypeExpression,
            Func<SchemaDefinition, Type> getPrimitiveType,
            Func<string, string> mapPrimitiveTypeName,
            IReadOnlyDictionary<string, ITypeReference> unionTypeReferences,
            IReadOnlyDictionary<string, ITypeReference> aliasTypeReferences,
            Definition definition,
            INullablePropertyHelper nullablePropertyHelper)
        {
            // Every dependency is checked here, so a missing one fails at construction rather than
            // partway through emitting a type.
            _getDictionaryValueTypeExpression = getDictionaryValueTypeExpression ?? throw new ArgumentNullException(nameof(getDictionaryValueTypeExpression));
            _getPrimitiveType = getPrimitiveType ?? throw new ArgumentNullException(nameof(getPrimitiveType));
            _mapPrimitiveTypeName = mapPrimitiveTypeName ?? throw new ArgumentNullException(nameof(mapPrimitiveTypeName));
            _unionTypeReferences = unionTypeReferences ?? throw new ArgumentNullException(nameof(unionTypeReferences));
            _aliasTypeReferences = aliasTypeReferences ?? throw new ArgumentNullException(nameof(aliasTypeReferences));
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _nullablePropertyHelper = nullablePropertyHelper ?? throw new ArgumentNullException(nameof(nullablePropertyHelper));
        }

        /// <summary>
        /// Returns the property's own IsNullable flag unchanged.
        /// </summary>
        public bool IsNullableProperty(PropertyDefinition propertyProperty)
        {
            return propertyProperty.IsNullable;
        }

        /// <summary>
        /// Tertiary type info wins over notes: when both are present, the notes are ignored.
        /// </summary>
        public void EmitDictionaryProperty(
            ISchemaWriter builder,
            string propertyName,
            PropertyDefinition propertyProperty,
            IDictionary<string, ITypeReference> typeReferences,
            IDictionary<string, (string, TypeDescriptor)> unionTypes,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IReferenceResolver referenceResolver,
            HashSet<string> processedUnionTypes,
            HashSet<string> processedAliasTypes,
            HashSet<string> processedDictionaryTypes)
        {
            // Use TypeDiscoveryProcessor output - Dictionary properties should always have dictionary type information
            if (propertyProperty.GetTertiary() != null)
            {
                // May add names to processedUnionTypes or processedAliasTypes, which the caller
                // sees after this returns.
                AddDictionaryProperty(builder, propertyName, propertyProperty, typeReferences,
                    unionTypes, aliasTypes, referenceResolver, processedUnionTypes, processedAliasTypes, processedDictionaryTypes);
                return;
            }

            // If we have stored x-dynamic-type-* properties, use them instead of inferring
            if (!string.IsNullOrEmpty(propertyProperty.GetNotes()))
            {
                // Used only when there is no tertiary info but the notes string is non-empty.
                AddDynamicTypeProperty(builder, propertyName, propertyProperty);
                return;
            }

            // Last resort - no type information at all
            throw new InvalidOperationException(
                $"Dictionary property '{propertyName}' has no value type information. This indicates incomplete type extraction from the OpenAPI schema.");
        }

        private void AddDictionaryProperty(
            ISchemaWriter builder,
            string propertyName,
            PropertyDefinition propertyProperty,
            IDictionary<string, ITypeReference> typeReferences,
            IDictionary<string, (string, TypeDescriptor)> unionTypes,
            IDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IReferenceResolver referenceResolver,
            HashSet<string> processedUnionTypes,
            HashSet<string> processedAliasTypes,
            HashSet<string> processedDictionaryTypes)
        {
            // Not null here, because EmitDictionaryProperty checks this before calling.
            var resultTypeInfo = propertyProperty.GetTertiary();

            // Open objects become a dictionary of object values
            if (resultTypeInfo.GetKind() == SchemaKind.Object)
            {
                ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference objectReference);
                // Object kind always yields a string-to-object dictionary and does not look at
                // TypeName.
                builder.AddMember(objectReference, propertyName, null, false, null, null);
                return;
            }

            // Use a type reference that is already known for this name
            if (!string.IsNullOrEmpty(resultTypeInfo.TypeName) && typeReferences.ContainsKey(resultTypeInfo.TypeName))
            {
                // This lookup runs before the union and alias checks, so a name found in
                // typeReferences takes priority even if it is also a union or alias key.
                var knownReference = typeReferences[resultTypeInfo.TypeName];
                // Uses the overload that takes the key type and value reference directly instead
                // of a pre-resolved dictionary reference.
                builder.AddMember(typeof(string), knownReference, propertyName, null, false, null, null);
                return;
            }

            // Handle union types using TypeDiscoveryProcessor data
            if (resultTypeInfo.GetKind() == SchemaKind.Enum
                && !string.IsNullOrEmpty(resultTypeInfo.TypeName)
                && unionTypes.ContainsKey(resultTypeInfo.TypeName))
            {
                // Item1 of the entry serves both as the key into the static union references and
                // as the fallback type name.
                var unionTypeInfo = unionTypes[resultTypeInfo.TypeName];

                // Check if there's already a static definition with the same name
                if (_unionTypeReferences.ContainsKey(unionTypeInfo.Item1))
                {
                    // Use the existing reference (same as union property approach)
                    var existingReference = _unionTypeReferences[unionTypeInfo.Item1];
                    ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), existingReference, out CodeTypeReference unionReference);
                    // Builds the dictionary's value from the existing union type reference rather
                    // than from a name.
                    builder.AddMember(unionReference, propertyName, null, false, null, null);
                }
                else
                {
                    // Use global reference for the union type
                    ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), unionTypeInfo.Item1, out CodeTypeReference unionReference);
                    // No static reference exists, so the union is referenced by its name string
                    // alone.
                    builder.AddMember(unionReference, propertyName, null, false, null, null);
                }
                // Records the schema TypeName, not Item1; adding a name that is already in the set
                // has no effect.
                processedUnionTypes.Add(resultTypeInfo.TypeName);
                return;
            }

            // Handle alias types for object references
            if (resultTypeInfo.GetKind() == SchemaKind.Reference
                && !string.IsNullOrEmpty(resultTypeInfo.TypeName)
                && aliasTypes.ContainsKey(resultTypeInfo.TypeName))
            {
                // Item1 again serves as both the key into the static alias references and the
                // fallback name.
                var aliasTypeInfo = aliasTypes[resultTypeInfo.TypeName];

                // Check if there's already a static definition with the same name
                if (_aliasTypeReferences.ContainsKey(aliasTypeInfo.Item1))
                {
                    // Use the existing reference (same as property approach)
                    var existingReference = _aliasTypeReferences[aliasTypeInfo.Item1];
                    ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), existingReference, out CodeTypeReference aliasReference);
                    // Builds the dictionary's value from the existing alias type reference.
                    builder.AddMember(aliasReference, propertyName, null, false, null, null);
                }
                else
                {
                    // Use global reference for the alias type
                    ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), aliasTypeInfo.Item1, out CodeTypeReference aliasReference);
                    // No static alias reference exists, so the name string becomes the value type.
                    builder.AddMember(aliasReference, propertyName, null, false, null, null);
                }
                // Records the schema TypeName in the caller's set so the caller can see this alias
                // was used.
                processedAliasTypes.Add(resultTypeInfo.TypeName);
                return;
            }

            // Handle primitive value types
            if (resultTypeInfo.GetKind() == SchemaKind.Primitive)
            {
                // The delegate maps the schema definition to a CLR type for the dictionary's
                // values.
                var primitiveType = _getPrimitiveType(resultTypeInfo);
                if (primitiveType != null)
                {
                    // Adds a dictionary member with string keys and the CLR primitive as the value
                    // type.
                    builder.AddMember(typeof(string), primitiveType, propertyName, null, false, null, null);
                    return;
                }
            }
            // Handle direct type references by name
            else
            {
                // Every non-primitive kind that no earlier branch handled lands here, such as an
                // Enum with no union entry or a Reference with no alias entry; for example,
                // "order_line" becomes "OrderLine".
                var mappedTypeName = ToPascalCase(resultTypeInfo.GetOwnerScriptName());
                ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), mappedTypeName, out CodeTypeReference namedReference);
                builder.AddMember(namedReference, propertyName, null, false, null, null);
            }
        }

        /// <summary>
        /// Converts a snake_case, kebab-case or space separated name to PascalCase
        /// </summary>
        private string ToPascalCase(string name)
        {
            // Null or empty input is returned as is.
            if (string.IsNullOrEmpty(name))
                return name;

            // Empty pieces are dropped, so "a__b" splits into "a" and "b".
            var parts = name.Split(new[] { '_', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Input made only of separators, such as "__", has no parts and is returned unchanged.
            if (parts.Length == 0)
                return name;

            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                    continue;

                // An all-uppercase part longer than one character keeps only its first letter
                // capitalised, so "API_KEY" becomes "ApiKey"; any other part only has its first
                // letter raised, so "userId" becomes "UserId".
                if (parts[i].Length > 1 && parts[i] == parts[i].ToUpper())
                    parts[i] = char.ToUpper(parts[i][0]) + parts[i].Substring(1).ToLower();
                else
                    parts[i] = char.ToUpper(parts[i][0]) + (parts[i].Length > 1 ? parts[i].Substring(1) : string.Empty);
            }

            // Parts are joined with no separator.
            return string.Join(string.Empty, parts);
        }

        // Handle basic x-dynamic-type-* properties
        private void AddDynamicTypeProperty(ISchemaWriter builder, string propertyName, PropertyDefinition propertyProperty)
        {
            // The raw notes string is passed through the name mapper before use.
            var mappedTypeName = _mapPrimitiveTypeName(propertyProperty.GetNotes());
            // A mapped name of "dictionary" yields a nested map: string keys to dictionaries of
            // string to object.
            if (mappedTypeName == "dictionary")
            {
                ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), typeof(object), out CodeTypeReference innerReference);
                ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), innerReference, out CodeTypeReference outerReference);
                builder.AddMember(outerReference, propertyName, null, false, null, null);
                return;
            }

            ((IDictionaryResolver<Definition>)_definition).ResolveDictionary(typeof(string), mappedTypeName, out CodeTypeReference typeReference);
            // The member is added with the same trailing arguments as the tertiary-info path.
            builder.AddMember(typeReference, propertyName, null, false, null, null);
        }
    }
}
