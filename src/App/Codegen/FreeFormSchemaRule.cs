/*
 * Decides whether a schema is free-form, meaning it carries no usable type structure, and reports
 * such schemas as ReferenceSchema. Matches first accepts dictionary-like schemas through
 * IsDictionarySchema. It then rejects anything with a type, properties, enum, composition or
 * items. For whatever remains, IsBooleanTrueSchema or IsEmptySchema decides.
 */
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// Handles free-form OpenAPI schemas (untyped or bare object schemas).
    /// Priority: 45
    /// </summary>
    internal class FreeFormSchemaRule : SchemaRuleBase
    {
        public override int Priority => 45;
        
        public override bool Matches(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // This check runs before the type gate below. So a schema of type "object" with no
            // properties and none of the listed constraints matches here, even though the gate
            // would reject any non-empty type.
            if (IsDictionarySchema(schema))
            {
                return true;
            }
            
            // These checks use Count, so empty but non-null collections do not block a match.
            if (!string.IsNullOrEmpty(schema.Type) || 
                schema.Properties?.Count > 0 || 
                schema.Enum?.Count > 0 ||
                schema.OneOf?.Count > 0 ||
                schema.AnyOf?.Count > 0 ||
                schema.AllOf?.Count > 0 ||
                schema.Items != null)
            {
                return false;
            }
            
            // Only untyped schemas without properties, enum, composition or items get this far.
            // That means IsDictionarySchema rejected them for one of its extra constraints, such
            // as not, xml, externalDocs, a numeric or length bound, pattern or format.
            return IsBooleanTrueSchema(schema) || IsEmptySchema(schema);
        }
        
        public override SchemaKind GetKind(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            return SchemaKind.ReferenceSchema;
        }
        
        /// <summary>
        /// True when the properties map is null or empty, the type is empty or "object", and none of the
        /// constraints listed below are set. A properties map that is present but empty
        /// counts as absent, like the Count checks elsewhere. For type "object",
        /// additionalProperties, required, property-count bounds or a discriminator also disqualify
        /// it.
        /// </summary>
        private bool IsDictionarySchema(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            if (schema.Properties?.Count > 0)
            {
                return false;
            }
            
            if (!string.IsNullOrEmpty(schema.Type) && schema.Type != "object")
            {
                return false;
            }
            
            // These extra constraints make an object schema a structured type rather than an open
            // map. Untyped schemas skip this block, so additionalProperties alone does not
            // disqualify them.
            if (schema.Type == "object")
            {
                if (schema.AdditionalProperties != null || 
                    schema.Required?.Count > 0 ||
                    schema.MinProperties != null ||
                    schema.MaxProperties != null ||
                    schema.Discriminator != null)
                {
                    return false;
                }
            }
            
            // Any remaining constraint makes the schema not a dictionary. This includes not, xml,
            // externalDocs, numeric, length or item-count bounds, pattern and format.
            if ((schema.Enum == null || schema.Enum.Count == 0) &&
                (schema.OneOf == null || schema.OneOf.Count == 0) &&
                (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                (schema.AllOf == null || schema.AllOf.Count == 0) &&
                schema.Items == null &&
                schema.Not == null &&
                schema.Xml == null &&
                schema.ExternalDocs == null &&
                schema.Minimum == null &&
                schema.Maximum == null &&
                schema.MinLength == null &&
                schema.MaxLength == null &&
                schema.MinItems == null &&
                schema.MaxItems == null &&
                string.IsNullOrEmpty(schema.Pattern) &&
                string.IsNullOrEmpty(schema.Format))
            {
                return true;
            }
            
            return false;
        }
        
        private bool IsBooleanTrueSchema(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // True when the type is empty and at least one of the listed members is set. These
            // tests compare with null, not Count, so an empty but non-null collection such as an
            // empty Enum list already counts as set. Nullable being true, or a non-empty
            // description or title, also counts as set.
            return string.IsNullOrEmpty(schema.Type) &&
                   !(schema.Properties == null &&
                     schema.AdditionalProperties == null &&
                     schema.Items == null &&
                     schema.OneOf == null &&
                     schema.AnyOf == null &&
                     schema.AllOf == null &&
                     schema.Enum == null &&
                     schema.Reference == null &&
                     schema.MinLength == null &&
                     schema.MaxLength == null &&
                     string.IsNullOrEmpty(schema.Pattern) &&
                     schema.Minimum == null &&
                     schema.Maximum == null &&
                     !schema.Nullable &&
                     string.IsNullOrEmpty(schema.Description) &&
                     string.IsNullOrEmpty(schema.Title) &&
                     schema.Default == null &&
                     string.IsNullOrEmpty(schema.Format));
        }
        
        private bool IsEmptySchema(Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // Requires an additionalProperties schema and no type. Unlike IsBooleanTrueSchema, the
            // collections here may be either null or empty.
            return string.IsNullOrEmpty(schema.Type) &&
                   (schema.Properties == null || schema.Properties.Count == 0) &&
                   schema.AdditionalProperties != null &&
                   (schema.Enum == null || schema.Enum.Count == 0) &&
                   (schema.OneOf == null || schema.OneOf.Count == 0) &&
                   (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                   (schema.AllOf == null || schema.AllOf.Count == 0) &&
                   schema.Items == null &&
                   schema.Reference == null;
        }
    }
}
