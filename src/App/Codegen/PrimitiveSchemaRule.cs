/*
 * Matches schemas typed string, number, integer or boolean. GetKind then splits them into plain
 * and complex primitives, depending on whether they carry validation constraints or a format.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Handles OpenAPI primitive schemas (string, number, boolean, integer).
    /// Priority: 60
    /// </summary>
    internal class PrimitiveSchemaRule : SchemaRuleBase
    {
        public override int Priority => 60;
        
        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // Unlike the resolver's primitive check, "null" is not a primitive here, so a schema
            // typed "null" does not match this rule.
            return !string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type);
        }
        
        private bool IsPrimitiveType(string type)
        {
            return type == "string" || 
                   type == "number" || 
                   type == "integer" || 
                   type == "boolean";
        }
        
        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (IsComplexPrimitive(schema))
            {
                return SchemaKind.ComplexPrimitiveSchema;
            }
            
            return SchemaKind.PrimitiveSchema;
        }
        
        /// <summary>
        /// For example, {type: string, format: date-time} and {type: integer, minimum: 0} are
        /// complex, while a plain {type: number} is not. Boolean is never complex, since no branch
        /// below handles it.
        /// </summary>
        private bool IsComplexPrimitive(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.Type == "string")
            {
                return schema.MinLength != null || 
                       schema.MaxLength != null ||
                       !string.IsNullOrEmpty(schema.Pattern) ||
                       !string.IsNullOrEmpty(schema.Format);
            }
            
            if (schema.Type == "number" || schema.Type == "integer")
            {
                return schema.Minimum != null || 
                       schema.Maximum != null ||
                       schema.ExclusiveMinimum != null ||
                       schema.ExclusiveMaximum != null ||
                       schema.MultipleOf != null ||
                       !string.IsNullOrEmpty(schema.Format);
            }
            
            return false;
        }
    }
}
