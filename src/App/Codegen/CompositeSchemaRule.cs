/*
 * Classifies oneOf and anyOf schemas that have no own properties as unions. Matches gathers the
 * members of a single composition list and hands them to IsSimpleUnion, which runs a series of
 * shape checks over them. allOf counts as composition for the early gate, but it is turned away
 * afterwards.
 */
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Handles OpenAPI union schemas (oneOf, anyOf).
    /// Priority: 80
    /// </summary>
    internal class CompositeSchemaRule : SchemaRuleBase
    {
        public override int Priority => 80;
        
        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // Any own property disqualifies the schema, even when it also carries oneOf or anyOf.
            // A properties map that is present but empty does not disqualify it.
            if (schema.Properties?.Count > 0)
                return false;
            
            if (!HasCompositionSchema(schema))
                return false;
            
            // Only one list is taken, chosen in this order: oneOf, then anyOf, then allOf.
            var composedSchemas = ExtractComposedSchemas(schema);
            
            if (composedSchemas.Count == 0)
                return false;
            
            // An allOf-only schema reaches this point with its members gathered, but it falls
            // through to false, so this rule does not match it.
            if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0)
            {
                return IsSimpleUnion(composedSchemas);
            }
            
            return false;
        }
        
        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return SchemaKind.UnionSchema;
        }
        
        private bool HasCompositionSchema(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return schema.OneOf?.Count > 0 || 
                   schema.AnyOf?.Count > 0 || 
                   schema.AllOf?.Count > 0;
        }
        
        private System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> ExtractComposedSchemas(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            var result = new System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema>();
            
            // If oneOf and anyOf are both set, the anyOf members are ignored.
            if (schema.OneOf?.Count > 0)
                result.AddRange(schema.OneOf);
            else if (schema.AnyOf?.Count > 0)
                result.AddRange(schema.AnyOf);
            else if (schema.AllOf?.Count > 0)
                result.AddRange(schema.AllOf);
                
            return result;
        }
        
        private bool IsSimpleUnion(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            // A single primitive member is enough. For example, oneOf [ {type: string}, {$ref:
            // Pet} ] returns true on this first check.
            if (ContainsPrimitiveTypes(schemas))
                return true;
            
            if (ContainsRefSchemas(schemas))
                return true;
            
            if (ContainsArraySchemas(schemas))
                return true;
            
            if (HasDifferentPropertySets(schemas))
                return true;
            
            HasDistinctTypes(schemas);
            return true;
        }
        
        private bool IsPrimitiveType(string type)
        {
            return type == "string" || 
                   type == "number" || 
                   type == "integer" || 
                   type == "boolean";
        }
        
        private bool ContainsPrimitiveTypes(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            // Members with no type are skipped rather than passed to IsPrimitiveType. "null" is
            // not treated as a primitive here.
            return schemas.Any(s => !string.IsNullOrEmpty(s.Type) && IsPrimitiveType(s.Type));
        }
        
        private bool ContainsRefSchemas(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            return schemas.Any(s => s.Reference != null);
        }
        
        private bool ContainsArraySchemas(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            return schemas.Any(s => s.Type == "array");
        }
        
        private bool HasDifferentPropertySets(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            // A member counts as an object if its type is "object" or it declares at least one
            // property, so untyped property bags are included.
            var objSchemas = schemas.Where(s => s.Type == "object" || s.Properties?.Count > 0).ToList();
            
            if (objSchemas.Count <= 1)
                return false;
            
            // Each later object member is compared only with the first one, by key set and
            // ignoring order. {a,b} against {b,a} is equal, while {a} against {a,c} differs and
            // makes the result true. A missing map counts as an empty key set.
            var firstSchemaKeys = new System.Collections.Generic.HashSet<string>(
                objSchemas[0].Properties?.Keys ?? new System.Collections.Generic.List<string>());
                
            return objSchemas.Skip(1).Any(s => {
                var currentKeys = new System.Collections.Generic.HashSet<string>(
                    s.Properties?.Keys ?? new System.Collections.Generic.List<string>());
                return !firstSchemaKeys.SetEquals(currentKeys);
            });
        }
        
        private bool HasDistinctTypes(System.Collections.Generic.List<Microsoft.OpenApi.Models.OpenApiSchema> schemas)
        {
            // Counts distinct non-empty type names. For example, [string, integer, untyped] gives
            // 2 and returns true, while two string members give 1.
            var types = schemas
                .Select(s => s.Type)
                .Where(t => !string.IsNullOrEmpty(t))
                .Distinct()
                .ToList();
                
            return types.Count > 1;
        }
    }
}
