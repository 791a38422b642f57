#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Determines the TypeScript kind for each model based on OpenAPI target analysis
    /// </summary>
    internal class ReferenceResolver : ITypeCategorizer
    {
        /// <summary>
        /// Each model is updated in place from its own key and contents alone, so the order of the
        /// dictionary does not affect the result.
        /// </summary>
        public void Flatten(Dictionary<string, SchemaDefinition> schemas) 
        {
            // Determine the kind for all models
            foreach (var shema in schemas)
            {
                var model = shema.Value;
                var newKind = DetermineKind(model, shema.Key);
                model.SetFacetKind(newKind);
            }
        }
        
        /// <summary>
        /// The checks run in a fixed order and the first hit wins. A Body model or a primitive key
        /// such as "string" is Response even under "#/components/schemas/". A component-schema key
        /// wins over a path-embedded one.
        /// </summary>
        private FacetKind DetermineKind(SchemaDefinition model, string key)
        {
            // Rule 1: Request bodies and responses are always Response type
            if (model.GetKind() == SchemaKind.Body || IsPrimitiveTypeName(key))
            {
                return FacetKind.Response;
            }
            
            // Rule 2: Direct schema components are always Interface type regardless of usage
            if (key != null && (key.StartsWith("#/components/schemas/") || key.StartsWith("components/schemas/")))
            {
                return FacetKind.Interface;
            }
            
            // Also check the display name for nested schemas
            if (!string.IsNullOrEmpty(model.DisplayName) && (model.DisplayName.StartsWith("#/components/schemas/") || model.DisplayName.StartsWith("components/schemas/")))
            {
                return FacetKind.Interface;
            }
            
            // Rule 3: All path-embedded schemas should be Composition type (inline schemas)
            if (IsPathEmbedded(key, model))
            {
                return FacetKind.Composition;
            }
            
            // Rule 4: Schemas with paths containing parameter notation need URL building
            if (!string.IsNullOrEmpty(model.SourceName) && model.SourceName.Contains("_parameters_"))
            {
                return FacetKind.Composition;
            }
            
            // Rule 5: Enumeration-like schemas with a source path stay composition types
            if (model.GetKind() == SchemaKind.StringEnum 
                || model.GetKind() == SchemaKind.NumberEnum 
                || model.GetKind() == SchemaKind.OneOfEnum
                || model.GetKind() == SchemaKind.Enum
                || model.GetKind() == SchemaKind.IntegerEnum
                || model.GetKind() == SchemaKind.AnyOfEnum
            )
            {
                if (!string.IsNullOrEmpty(model.SourceName))
                {
                    var path = model.SourceName;
                    
                    if (!string.IsNullOrEmpty(path))
                    {
                        IsPrimitiveTypeName(path);
                        return FacetKind.Composition;
                    }
                }
            }
            
            // Default: composition type
            return FacetKind.Composition;
        }
        
        /// <summary>
        /// A null or empty key is never path-embedded. Matching is by substring, so the key needs
        /// the leading slash: "#/paths/x" matches but "paths/x" does not.
        /// </summary>
        private bool IsPathEmbedded(string key, SchemaDefinition model)
        {
            if (string.IsNullOrEmpty(key))
                return false;
            
            // Check for explicit path-based context, such as operation responses, request bodies, or parameters
            if (key.Contains("/paths/") ||
                key.Contains("/responses/") || 
                key.Contains("/requestBody/") || 
                key.Contains("/parameters/"))
            {
                return true;
            }
            
            // Check for component-level path-based schemas
            if (key.Contains("/components/responses/") ||
                key.Contains("/components/parameters/") ||
                key.Contains("/components/requestBodies/") ||
                key.Contains("/components/headers/") ||
                key.Contains("/components/callbacks/"))
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// The match is exact and case-sensitive, so "String" or " string" is not treated as
        /// primitive.
        /// </summary>
        private bool IsPrimitiveTypeName(string key)
        {
            return key == "string" || key == "integer" || key == "number" || 
                   key == "boolean" || key == "object" || key == "null";
        }
    }
}
