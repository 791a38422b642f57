/*
 * Classifies a schema as a bare reference. It must carry a Reference and nothing that would give
 * it a shape of its own, such as type, properties, enum, composition lists, items or
 * additionalProperties.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    internal class ReferenceSchemaRule : SchemaRuleBase
    {
        public override int Priority => 100;

        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // Without a reference the schema is rejected before any of the emptiness checks run.
            if (schema.Reference == null)
                return false;
            // Minimum, maximum, pattern and format are not checked here, so a referenced schema
            // that also sets them still matches.
            return IsBareSchema(schema);
        }

        private bool IsPrimitiveSchema(Microsoft.OpenApi.Models.OpenApiSchema schema) => string.IsNullOrEmpty(schema.Type) && (schema.Properties == null || schema.Properties.Count == 0) && (schema.Enum == null || schema.Enum.Count == 0) && (schema.OneOf == null || schema.OneOf.Count == 0) && (schema.AnyOf == null || schema.AnyOf.Count == 0) && (schema.AllOf == null || schema.AllOf.Count == 0) && schema.Items == null && schema.AdditionalProperties == null && schema.Minimum == null && schema.Maximum == null && string.IsNullOrEmpty(schema.Pattern) && string.IsNullOrEmpty(schema.Format);

        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema) => SchemaKind.Reference;

        private bool IsBareSchema(Microsoft.OpenApi.Models.OpenApiSchema schema) => string.IsNullOrEmpty(schema.Type) && (schema.Properties == null || schema.Properties.Count == 0) && (schema.Enum == null || schema.Enum.Count == 0) && (schema.OneOf == null || schema.OneOf.Count == 0) && (schema.AnyOf == null || schema.AnyOf.Count == 0) && (schema.AllOf == null || schema.AllOf.Count == 0) && schema.Items == null && schema.AdditionalProperties == null;
    }
}
