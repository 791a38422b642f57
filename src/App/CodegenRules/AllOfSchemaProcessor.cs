/*
 * Builds an object definition for a schema that uses allOf and registers it in TypeRegistry under
 * its identifier. GenerateSchema starts from the schema's own properties and required list, then
 * walks each allOf part: referenced parts become entries in the AllOf base-type list, and inline
 * parts with properties are merged in. Other schema fields are copied onto the ObjectSchema
 * through its setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.Codegen;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.CodegenRules
{
    internal class AllOfSchemaProcessor : SchemaTypeMapperBase
    {
        public override int MaxDepth => 90;

        public AllOfSchemaProcessor(GenerationOptions options, ISchemaClassifier type, SchemaHelper item) : base(options, type, item) {}

        public override bool ShouldEmitSchema(string identifier, Microsoft.OpenApi.Models.OpenApiSchema schema) => schema.AllOf?.Count > 0;

        public override void GenerateSchema(string identifier, Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            var schemaRef = BuildSchemaRef(identifier, schema);
            var expandableFields = GetExpandableFields(schema);
            var properties = BuildProperties(schema, schemaRef, expandableFields);
            var baseTypes = new List<string>();
            // A set keeps each name once when it is listed by both the schema and its parts, or by
            // several parts. ToList does not promise the original order.
            var currentRequired = new HashSet<string>(schema.Required ?? Enumerable.Empty<string>());
            if (schema.AllOf != null)
            {
                foreach (var part in schema.AllOf)
                {
                    // A part with a reference contributes only a base type, even if it also has
                    // properties. A part with neither a reference nor properties is skipped, and
                    // so is its required list.
                    if (part.Reference != null)
                    {
                        // The reference's ReferenceV3 text is used when it is set; otherwise one
                        // is built from its Type and Id.
                        var baseType = part.Reference.ReferenceV3 ?? SchemaUtility.BuildReference(part.Reference.Type, part.Reference.Id);
                        baseTypes.Add(baseType);
                    }
                    else if (part.Properties != null)
                    {
                        foreach (var kvp in BuildProperties(part, schemaRef, expandableFields))
                        {
                            // The first definition wins. The schema's own properties, then those
                            // of earlier parts, keep their entry, so a later part with the same
                            // name never replaces it.
                            if (!properties.ContainsKey(kvp.Key))
                            {
                                properties[kvp.Key] = kvp.Value;
                                continue;
                            }

                            // For a duplicate name, the later copy's only effect is that, when it
                            // is required, SetIsActive(true) is called on the entry already kept.
                            if (kvp.Value.IsRequired)
                            {
                                properties[kvp.Key].SetIsActive(true);
                            }
                        }

                        if (part.Required != null)
                        {
                            foreach (var required in part.Required)
                            {
                                currentRequired.Add(required);
                            }
                        }
                    }
                }
            }

            var objectSchema = new ObjectSchema
            {
                Properties = properties,
                Required = currentRequired.ToList()
            };
            objectSchema.SetIsPublished(IsDictionaryAllowed(schema));
            objectSchema.SetCategory(GetAdditionalPropertiesType(schema));
            objectSchema.SetPageSize(schema.MinProperties);
            objectSchema.SetRowCount(schema.MaxProperties);
            objectSchema.SetTag(ToAnyValue(schema.Default));
            objectSchema.SetIsFrozen(schema.Nullable);
            objectSchema.SetThreshold(BuildDiscriminator(schema));
            objectSchema.AllOf = baseTypes;
            var entry = objectSchema;
            var definition = new SchemaDefinition { SourceName = schemaRef, DisplayName = identifier };
            definition.SetKind(SchemaKind.Object);
            definition.SetObjectType(entry);
            TypeRegistry.AddWithSource(identifier, definition, schema);
        }
    }
}
