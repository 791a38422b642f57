/*
 * Classifies a schema as an object when it has named properties, declares type object, uses allOf,
 * or carries an empty oneOf or anyOf list. Type-object schemas whose only content is an
 * additionalProperties schema with content are left to the dictionary test.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    internal class ObjectSchemaRule : SchemaRuleBase
    {
        public override int Priority => 40;

        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.Properties?.Count > 0)
                return true;
            if (schema.Type == "object")
            {
                // This is the same condition DictionarySchemaRule.Matches uses, so {type: object,
                // additionalProperties: {type: string}} is rejected here.
                if (schema.AdditionalProperties != null && IsComplexSchema(schema.AdditionalProperties) && ((schema.Properties == null || schema.Properties.Count == 0) && !HasComposition(schema)))
                    return false;
                return true;
            }
            if (schema.AllOf?.Count > 0)
                return true;
            // A oneOf or anyOf that is present with zero entries is taken as an object. A
            // non-empty one with no other object traits falls through to false.
            if ((schema.OneOf != null && schema.OneOf.Count == 0) || (schema.AnyOf != null && schema.AnyOf.Count == 0))
                return true;
            return false;
        }

        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema) => SchemaKind.Object;

        private bool HasComposition(Microsoft.OpenApi.Models.OpenApiSchema schema) => schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0;

        private bool IsComplexSchema(Microsoft.OpenApi.Models.OpenApiSchema schema) => !string.IsNullOrEmpty(schema.Type) || schema.Reference != null || schema.Properties?.Count > 0 || schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0 || schema.Enum?.Count > 0 || schema.Items != null;
    }
}
