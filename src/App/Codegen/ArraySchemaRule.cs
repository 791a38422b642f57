/*
 * Classifies a schema as an array when its type is "array" or when it has an items schema, even if
 * another type is set. Its priority of 90 is the highest among these rules.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Handles OpenAPI array schemas.
    /// Priority: 90
    /// </summary>
    internal class ArraySchemaRule : SchemaRuleBase
    {
        public override int Priority => 90;
        
        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return schema.Type == "array" || schema.Items != null;
        }
        
        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return SchemaKind.ArraySchema;
        }
    }
}
