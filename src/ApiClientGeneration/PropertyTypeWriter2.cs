/*
 * Maps an array-typed OpenAPI property to an array property on the schema writer. CanWrite selects
 * the handler, and Write resolves the element type from the item schema by trying, in turn, a
 * known enum, a union, an alias, a known object reference, a dictionary and a primitive, stopping
 * at the first match. Without an item schema it falls back to the item type name. The constructor
 * supplies delegates for value-type, primitive and name mapping plus generated union and alias
 * type lookups. Write adds each union, alias or object reference id it emits to the caller's sets,
 * and throws InvalidOperationException for items it cannot map.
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
    /// Handler for array types
    /// </summary>
    internal class PropertyTypeWriter2 : IPropertyTypeHandler
    {
        private readonly Func<SchemaContext, Dictionary<string, object>, string> getDictionaryValueTypeExpression;
        private readonly Func<SchemaDefinition, Type> getPrimitiveType;
        private readonly Func<string, string> mapPrimitiveTypeName;
        /// <summary>
        /// Generated type references keyed by union type name; Write reaches this only as
        /// this.unionTypeReferences, because its HashSet parameter of the same name shadows it.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ITypeReference> unionTypeReferences;
        /// <summary>
        /// Same as above for alias type names, shadowed in Write by the alias HashSet parameter.
        /// </summary>
        private readonly IReadOnlyDictionary<string, ITypeReference> aliasTypeReferences;
        private readonly INullablePropertyHelper nullablePropertyHelper;
        /// <summary>
        /// Cast inside Write to IArrayResolver&lt;Definition&gt; and
        /// IDictionaryResolver&lt;Definition&gt;; an instance that implements neither makes those
        /// casts throw InvalidCastException.
        /// </summary>
        private readonly Definition definition;

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException at
        /// construction rather than failing later inside Write.
        /// </summary>
        public PropertyTypeWriter2(
            Func<SchemaContext, Dictionary<string, object>, string> getDictionaryValueTypeExpression,
            Func<SchemaDefinition, Type> getPrimitiveType,
            Func<string, string> mapPrimitiveTypeName,
            IReadOnlyDictionary<string, ITypeReference> unionTypeReferences,
            IReadOnlyDictionary<string, ITypeReference> aliasTypeReferences,
            INullablePropertyHelper nullablePropertyHelper,
            Definition definition)
        {
            this.getDictionaryValueTypeExpression = getDictionaryValueTypeExpression ?? throw new ArgumentNullException(nameof(getDictionaryValueTypeExpression));
            this.getPrimitiveType = getPrimitiveType ?? throw new ArgumentNullException(nameof(getPrimitiveType));
            this.mapPrimitiveTypeName = mapPrimitiveTypeName ?? throw new ArgumentNullException(nameof(mapPrimitiveTypeName));
            this.unionTypeReferences = unionTypeReferences ?? throw new ArgumentNullException(nameof(unionTypeReferences));
            this.aliasTypeReferences = aliasTypeReferences ?? throw new ArgumentNullException(nameof(aliasTypeReferences));
            this.nullablePropertyHelper = nullablePropertyHelper ?? throw new ArgumentNullException(nameof(nullablePropertyHelper));
            this.definition = definition ?? throw new ArgumentNullException(nameof(definition));
        }

        /// <summary>
        /// Accepts any property for which IsArrayType holds; Write throws rather than writing
        /// nothing when the element cannot be mapped.
        /// </summary>
        public bool CanWrite(PropertyDefinition schema)
        {
            return schema.IsArrayType();
        }

        /// <summary>
        /// The HashSet parameters are caller-owned output: each branch that emits a union, alias or
        /// object element adds the item's reference id. Only the enum and primitive branches pass
        /// the property's nullability on, through the nullable helper; the other branches build the
        /// array reference without it.
        /// </summary>
        public void Write(ISchemaWriter builder, string propertyName, PropertyDefinition openApiType,
            IReadOnlyDictionary<string, ITypeReference> enumTypes,
            IReadOnlyDictionary<string, (string, TypeDescriptor)> unionTypes,
            IReadOnlyDictionary<string, (string, TypeDescriptor)> aliasTypes,
            IReferenceResolver referenceResolver,
            HashSet<string> unionTypeReferences,
            HashSet<string> aliasTypeReferences,
            HashSet<string> objectTypeReferences)
        {
            if (openApiType.GetArrayItemSchema() != null)
            {
                // Check if the item type is already known
                if (!string.IsNullOrEmpty(openApiType.GetArrayItemSchema().ReferenceId) &&
                    enumTypes.ContainsKey(openApiType.GetArrayItemSchema().ReferenceId))
                {
                    // This lookup tests only the reference id, not the schema kind, so an id
                    // present in enumTypes wins over every later branch.
                    var knownType = enumTypes[openApiType.GetArrayItemSchema().ReferenceId];
                    nullablePropertyHelper.AddArrayProperty(builder, propertyName, knownType, openApiType.IsNullable());
                    return;
                }

                // Check if this is a union type
                if (openApiType.GetArrayItemSchema().SelectSchemaType() == SchemaKind.Union &&
                    !string.IsNullOrEmpty(openApiType.GetArrayItemSchema().ReferenceId) &&
                    unionTypes.ContainsKey(openApiType.GetArrayItemSchema().ReferenceId))
                {
                    // Handle array of union types
                    var unionRef = unionTypes[openApiType.GetArrayItemSchema().ReferenceId];

                    // Check if we have a separate union type definition to use as element type
                    if (this.unionTypeReferences.ContainsKey(unionRef.Item1))
                    {
                        // Use the generated union type as the array element type
                        var typeReference = this.unionTypeReferences[unionRef.Item1];
                        ((IArrayResolver<Definition>)definition).CreateArrayReference(typeReference, out ArrayReference arrayReference);
                        // Example: item id "Pet" mapped to ("PetUnion", …) with "PetUnion" in the
                        // generated lookup gives an array of that type reference; otherwise the
                        // string "PetUnion" is the element type. Either way "Pet", not "PetUnion",
                        // is what gets added to the set.
                        builder.AddProperty(arrayReference, propertyName);
                    }
                    else
                    {
                        // Fall back to the union type name
                        ((IArrayResolver<Definition>)definition).CreateArrayReference(unionRef.Item1, out ArrayReference arrayReference);
                        builder.AddProperty(arrayReference, propertyName);
                    }

                    // Track that we need to import this union type
                    unionTypeReferences.Add(openApiType.GetArrayItemSchema().ReferenceId);
                    return;
                }

                // Check if this is an alias type
                if (openApiType.GetArrayItemSchema().SelectSchemaType() == SchemaKind.Alias &&
                    !string.IsNullOrEmpty(openApiType.GetArrayItemSchema().ReferenceId) &&
                    aliasTypes.ContainsKey(openApiType.GetArrayItemSchema().ReferenceId))
                {
                    var aliasRef = aliasTypes[openApiType.GetArrayItemSchema().ReferenceId];

                    // Mirrors the union branch: a generated alias reference stored under the alias
                    // name is preferred, else the name string becomes the element type.
                    if (this.aliasTypeReferences.ContainsKey(aliasRef.Item1))
                    {
                        var typeReference = this.aliasTypeReferences[aliasRef.Item1];
                        ((IArrayResolver<Definition>)definition).CreateArrayReference(typeReference, out ArrayReference arrayReference);
                        builder.AddProperty(arrayReference, propertyName);
                    }
                    else
                    {
                        ((IArrayResolver<Definition>)definition).CreateArrayReference(aliasRef.Item1, out ArrayReference arrayReference);
                        builder.AddProperty(arrayReference, propertyName);
                    }

                    // Track that we need to import this alias type
                    aliasTypeReferences.Add(openApiType.GetArrayItemSchema().ReferenceId);
                    return;
                }

                // Check if this is a referenced object type
                if (openApiType.GetArrayItemSchema().SelectSchemaType() == SchemaKind.Object &&
                    !string.IsNullOrEmpty(openApiType.GetArrayItemSchema().ReferenceId) &&
                    referenceResolver.IsKnown(openApiType.GetArrayItemSchema().ReferenceId))
                {
                    // Only Item1, the resolved type name, becomes the element type; the descriptor
                    // is not used.
                    referenceResolver.TryResolve(openApiType.GetArrayItemSchema().ReferenceId, out (string, TypeDescriptor) objectRef);
                    ((IArrayResolver<Definition>)definition).CreateArrayReference(objectRef.Item1, out ArrayReference arrayReference);
                    builder.AddProperty(arrayReference, propertyName);

                    // Track that we need to import this object type
                    objectTypeReferences.Add(openApiType.GetArrayItemSchema().ReferenceId);
                    return;
                }

                // Array of dictionaries
                if (openApiType.GetArrayItemSchema().SelectSchemaType() == SchemaKind.Object &&
                    openApiType.GetArrayItemSchema().GetDictionaryValueSchema() != null)
                {
                    // Reached only by object items without a known reference. The delegate gets a
                    // fresh empty dictionary, and its result becomes the value type of a
                    // string-keyed dictionary that is then wrapped in an array. An object item
                    // with neither a known reference nor a dictionary value schema fails the
                    // primitive check and ends at the exception.
                    var valueType = getDictionaryValueTypeExpression(openApiType.GetArrayItemSchema().GetDictionaryValueSchema(), new Dictionary<string, object>());
                    ((IDictionaryResolver<Definition>)definition).CreateDictionaryReference(typeof(string), valueType, out CodeTypeReference dictionaryReference);
                    ((IArrayResolver<Definition>)definition).CreateArrayReference(dictionaryReference, out ArrayReference arrayReference);
                    builder.AddProperty(arrayReference, propertyName);
                    return;
                }

                // Array of primitives
                if (openApiType.GetArrayItemSchema().SelectSchemaType() == SchemaKind.Primitive)
                {
                    // If getPrimitiveType returns null, control falls through to the exception
                    // below.
                    var primitiveType = getPrimitiveType(openApiType.GetArrayItemSchema());
                    if (primitiveType != null)
                    {
                        nullablePropertyHelper.AddArrayProperty(builder, propertyName, primitiveType, openApiType.IsNullable());
                        return;
                    }
                }

                // Reached by any item schema that matched no branch, including enum, union or
                // alias ids absent from their maps, since those branches require the id to be
                // present.
                throw new InvalidOperationException($"Array property '{propertyName}' has an item schema that could not be mapped to a type.");
            }
            else
            {
                // Without an item schema only the item type name is available, so no reference ids
                // are recorded and no nullability is applied.
                if (!string.IsNullOrEmpty(openApiType.GetArrayItemType()))
                {
                    // Case-insensitive, so "Dictionary" or "DICTIONARY" also produce an array of
                    // string-to-object dictionaries.
                    if (openApiType.GetArrayItemType().Equals("dictionary", StringComparison.OrdinalIgnoreCase))
                    {
                        ((IDictionaryResolver<Definition>)definition).CreateDictionaryReference(typeof(string), typeof(object), out CodeTypeReference dictionaryReference);
                        ((IArrayResolver<Definition>)definition).CreateArrayReference(dictionaryReference, out ArrayReference dictionaryArrayReference);
                        builder.AddProperty(dictionaryArrayReference, propertyName);
                        return;
                    }

                    // Any other name is treated as primitive; for example, "string" becomes
                    // whatever mapPrimitiveTypeName returns for it, used as the element type name.
                    var itemType = mapPrimitiveTypeName(openApiType.GetArrayItemType());
                    ((IArrayResolver<Definition>)definition).CreateArrayReference(itemType, out ArrayReference arrayReference);
                    builder.AddProperty(arrayReference, propertyName);
                    return;
                }

                throw new InvalidOperationException($"Array property '{propertyName}' has no item type information. This indicates incomplete type extraction from the OpenAPI schema.");
            }
        }
    }
}
