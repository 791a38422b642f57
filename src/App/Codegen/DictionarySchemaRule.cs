/*
 * Classifies an OpenAPI schema as a dictionary when it has an additionalProperties schema with
 * content, no named properties and no oneOf, anyOf or allOf. GetKind then reports
 * SchemaKind.Dictionary.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    internal class DictionarySchemaRule : SchemaRuleBase
    {
        public override int Priority => 50;

        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // An empty Properties collection counts the same as a null one.
            if ((schema.AdditionalProperties != null) && (schema.Properties == null || schema.Properties.Count == 0))
            {
                if (!HasComposition(schema) && IsComplexSchema(schema.AdditionalProperties))
                    return true;
            }
            return false;
        }

        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema) => SchemaKind.Dictionary;

        private bool HasComposition(Microsoft.OpenApi.Models.OpenApiSchema schema) => schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0;

        /// <summary>
        /// The value schema counts as having content if any one of type, reference, properties,
        /// composition lists, enum or items is set, so an additionalProperties object with none of
        /// these fails.
        /// </summary>
        private bool IsComplexSchema(Microsoft.OpenApi.Models.OpenApiSchema schema) => !string.IsNullOrEmpty(schema.Type) || schema.Reference != null || schema.Properties?.Count > 0 || schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0 || schema.Enum?.Count > 0 || schema.Items != null;
    }
}
