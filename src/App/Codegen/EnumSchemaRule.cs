/*
 * Classifies any schema with at least one enum value as an enumeration, whatever its type. A null
 * or empty enum list does not match.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Handles OpenAPI enumeration schemas.
    /// Priority: 70
    /// </summary>
    internal class EnumSchemaRule : SchemaRuleBase
    {
        public override int Priority => 70;
        
        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return schema.Enum?.Count > 0;
        }
        
        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return SchemaKind.EnumSchema;
        }
    }
}
