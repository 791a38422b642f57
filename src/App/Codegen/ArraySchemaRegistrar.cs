/*
 * Turns array-kind OpenAPI schemas into registry entries whose constraints hold the item type name
 * and the schema's nullable, min/max item, uniqueness and default settings. AliasSchema is the
 * entry point. It ignores anything the classifier does not call an array. Arrays whose items use
 * oneOf or anyOf take the union path, where the item schema is handed to the enum extractor under
 * a derived union name; all other arrays take the plain path. On the plain path, GetItemTypeName
 * resolves the item type and may first register extra entries in the same registry: nested arrays,
 * inline objects or untyped items. Nested arrays re-enter AliasSchema, so arrays of arrays are
 * handled depth first.
 */
using System;
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace App.Codegen
{
    internal class ArraySchemaRegistrar : IArrayTypeExtractor
    {
        /// <summary>
        /// Shared registry that every entry made here is added to. The lookups below treat a
        /// KeyNotFoundException from Get as "not yet registered".
        /// </summary>
        private readonly GenerationOptions registry;
        private readonly ISchemaClassifier classifier;
        private readonly IEnumTypeExtractor unionExtractor;
        private readonly SchemaHelper schemaHelper;

        public ArraySchemaRegistrar(GenerationOptions registry, ISchemaClassifier classifier, IEnumTypeExtractor unionExtractor, SchemaHelper schemaHelper)
        {
            this.registry = registry;
            this.classifier = classifier;
            this.unionExtractor = unionExtractor;
            this.schemaHelper = schemaHelper;
        }

        /// <summary>Generate array schemas</summary>
        public void AliasSchema(string key, OpenApiSchema schema)
        {
            var schemaKind = classifier.ResolveKind(schema);

            if (schemaKind != SchemaKind.Array)
            {
                return;
            }

            // Item schemas with at least one oneOf or anyOf entry become a separate union type,
            // and the array refers to that union by name instead of resolving a single item type.
            if (HasUnionItems(schema))
            {
                RegisterUnionArray(key, schema);
            }
            else
            {
                RegisterArray(key, schema);
            }
        }

        private void RegisterArray(string key, OpenApiSchema schema)
        {
            var constraints = new ArrayConstraints();
            // Missing items leave the item code null here instead of reaching GetItemTypeName,
            // which throws on null items.
            constraints.SetCode(schema.Items != null ? GetItemTypeName(key, schema.Items) : null);
            constraints.SetIsActive(schema.Nullable);
            constraints.SetSortOrder(schema.MinItems);
            constraints.SetWidth(schema.MaxItems);
            constraints.SetIsVisible(schema.UniqueItems);
            constraints.SetDefaultValue(ConvertDefault(schema.Default));
            // The registry key stays the raw key while SourceName is its type-name form, so later
            // lookups of this array must use the raw key.
            var definition = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(key), DisplayName = key };
            definition.SetKind(SchemaKind.Array);
            definition.SetArrayType(constraints);
            registry.AddWithSource(key, definition, schema);
        }

        /// <summary>
        /// Copies the same constraints as RegisterArray, except that the item code is the union
        /// name rather than a resolved item type.
        /// </summary>
        private void RegisterUnionArray(string key, OpenApiSchema schema)
        {
            // The same name is passed to the extractor and stored as the item code, which keeps
            // the array and its union entry linked.
            var unionName = IdentifierNaming.ToTypeName(key) + "ItemUnion";
            unionExtractor.RenameSchema(unionName, schema.Items);
            var constraints = new ArrayConstraints();
            constraints.SetCode(unionName);
            constraints.SetIsActive(schema.Nullable);
            constraints.SetSortOrder(schema.MinItems);
            constraints.SetWidth(schema.MaxItems);
            constraints.SetIsVisible(schema.UniqueItems);
            constraints.SetDefaultValue(ConvertDefault(schema.Default));
            var definition = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(key), DisplayName = key };
            definition.SetKind(SchemaKind.Array);
            definition.SetArrayType(constraints);
            registry.AddWithSource(key, definition, schema);
        }

        private bool HasUnionItems(OpenApiSchema schema)
        {
            if (schema.Items != null)
            {
                // When a list is absent the null-conditional Count yields a null int?, and null >
                // 0 is false, so missing OneOf or AnyOf lists count as no union.
                return schema.Items.OneOf?.Count > 0 || schema.Items.AnyOf?.Count > 0;
            }

            return false;
        }

        private string GetItemTypeName(string key, OpenApiSchema items)
        {
            if (items == null)
            {
                throw new ArgumentException("Items schema cannot be null when extracting item type name");
            }

            // Check for existing schema references before creating new types
            if (items.Reference != null)
            {
                // Referenced items are not registered here. The V3 reference string is used when
                // present; otherwise a reference is built from the reference type and id.
                return items.Reference.ReferenceV3 ?? schemaHelper.BuildReference(items.Reference.Type, items.Reference.Id);
            }

            // Handle arrays (put in nested array definition)
            if (items.Type == "array")
            {
                // Example: key "matrix" yields "matrix_NestedArray", and a later call with the
                // same key reuses that entry instead of registering it again.
                var nestedKey = key + "_NestedArray";

                // Get is only a presence probe and its result is discarded. A KeyNotFoundException
                // means the nested entry is created by re-entering AliasSchema below, which
                // recurses again for deeper nesting.
                try
                {
                    // Check if nested array already exists
                    registry.Get(nestedKey);
                    return nestedKey; // Reuse existing nested array
                }
                catch (KeyNotFoundException) { }

                // Create nested array definition
                AliasSchema(nestedKey, items);
                return nestedKey;
            }

            // Handle complex object schemas (use property-based naming)
            if (items.Type == "object" && items.Properties != null && items.Properties.Count > 0)
            {
                // Only objects with at least one inline property get a named item type. An object
                // with no properties falls through to the primitive branch, because its Type is
                // still "object".
                var itemName = BuildItemName(key, items);

                // Reuse the item type if it already exists
                try
                {
                    registry.Get(itemName);
                    return itemName;
                }
                catch (KeyNotFoundException) { }

                // The new object entry gets an empty property map and hidden list and is marked
                // unpublished. Two arrays whose keys produce the same item name share the first
                // entry registered.
                var definition = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(itemName), DisplayName = itemName };
                definition.SetKind(SchemaKind.Object);
                var objectSchema = new ObjectSchema { ColumnFormats = new Dictionary<string, PropertyDefinition>(), HiddenColumns = new List<string>() };
                objectSchema.SetIsPublished(false);
                definition.SetObjectType(objectSchema);

                registry.AddWithSource(itemName, definition, items);
                return itemName;
            }

            // Handle inline primitive types (string, int, etc.)
            if (!string.IsNullOrEmpty(items.Type))
            {
                // Inline primitives are mapped to a type name through the helper and are not
                // registered.
                return schemaHelper.MapToJsonType(items.Type, items.Format);
            }

            // Default to any for unknown schemas, with a unique name per array context
            var arrayKey = key + "_AnyItem";

            // Reached only when the items have no reference and an empty or null Type. Each array
            // key gets one Any-kind entry, such as "tags_AnyItem", which is created once and
            // reused.
            try
            {
                registry.Get(arrayKey);
                return arrayKey;
            }
            catch (KeyNotFoundException) { }

            var schema = new SchemaDefinition { SourceName = IdentifierNaming.ToTypeName(arrayKey), DisplayName = arrayKey };
            schema.SetKind(SchemaKind.Any);
            var annotation = new Annotation();
            annotation.SetSection(AnnotationKind.Any);
            annotation.SetPrefix("Array item with empty schema (any type allowed)");
            annotation.SetIsEnabled(true);
            annotation.SetIsSealed(false);
            schema.SetAnnotation(annotation);

            registry.AddWithSource(arrayKey, schema, items);
            return arrayKey;
        }

        private object ConvertDefault(IOpenApiAny value)
        {
            // An array default is kept as the OpenApiArray object itself; any other non-null
            // default is stored as its ToString text.
            if (value == null) return null;
            if (value is OpenApiArray array) return array;
            return value.ToString();
        }

        /// <summary>Find a reliable name that is tied to the property</summary>
        private string BuildItemName(string key, OpenApiSchema schema)
        {
            // Suffixes are tested in order and case-insensitively, so the longer endings win over
            // the trailing "s" rule. For example, "OrderLines" gives "OrderLineItem", "OrderItems"
            // gives "OrderItem", "TagList" gives "TagItem", "ValueArray" gives "ValueItem", "Tags"
            // gives "TagItem" and "Data" gives "DataItem".
            var baseName = IdentifierNaming.ToTypeName(key);
            return baseName.EndsWith("Lines", StringComparison.OrdinalIgnoreCase) ? baseName.Substring(0, baseName.Length - 5) + "LineItem" : baseName.EndsWith("Items", StringComparison.OrdinalIgnoreCase) ? baseName.Substring(0, baseName.Length - 1) : baseName.EndsWith("List", StringComparison.OrdinalIgnoreCase) ? baseName.Substring(0, baseName.Length - 4) + "Item" : baseName.EndsWith("Array", StringComparison.OrdinalIgnoreCase) ? baseName.Substring(0, baseName.Length - 5) + "Item" : baseName.EndsWith("s", StringComparison.OrdinalIgnoreCase) ? baseName.Substring(0, baseName.Length - 1) + "Item" : baseName + "Item";
        }
    }
}
