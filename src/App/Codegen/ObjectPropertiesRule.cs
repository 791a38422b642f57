/*
 * Fills the target's ObjectSchema from an OpenAPI object schema. It adds one PropertyDefinition
 * per property, copies the required names, and sets a flag when additionalProperties is present.
 * It applies to targets already classified as Object or to any schema with properties, and records
 * its key so it runs once per context.
 */
using Microsoft.OpenApi.Models;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.Bootstrap.SchemaContext;
using App.CodegenRules;

namespace App.Codegen
{
    internal class ObjectPropertiesRule : ISchemaHandler
    {
        private readonly SchemaTypeMapperBase _typeMapper;

        public int Priority => 900;
        public ObjectPropertiesRule(
            GenerationOptions resourceMapper,
            ISchemaClassifier typeConverter,
            SchemaHelper schemaHelper
        )
        {
            _typeMapper = new DefaultSchemaTypeMapper(resourceMapper, typeConverter, schemaHelper);
        }
        public bool CanApply(SchemaContext context)
        {
            // Properties alone qualify a schema, so one of another kind that has properties still
            // gets an ObjectSchema.
            return (context.Target.GetKind() == SchemaKind.Object
                    || context.Schema.Properties?.Count > 0)
                && !context.AppliedRules.Contains("ObjectProperties");
        }

        public void Apply(SchemaContext context)
        {
            if (context.Target.GetObjectType() == null)
            {
                context.Target.SetObjectType(new ObjectSchema());
            }

            if (context.Schema.Properties != null)
            {
                foreach (var property in context.Schema.Properties)
                {
                    var inlineConstraint = new PropertyDefinition();
                    inlineConstraint.SetTitle(GetPropertyTypeString(property.Value));
                    // A property is marked active when its key appears in Required; a null
                    // Required counts as not required.
                    inlineConstraint.SetIsActive(context.Schema.Required?.Contains(property.Key) ?? false);
                    inlineConstraint.SetIsVisible(property.Value.Nullable);
                    inlineConstraint.SetCode(property.Value.Description);
                    inlineConstraint.SetLabel(property.Value.Format);
                    inlineConstraint.SetPayload(property.Value.Default);

                    // Entries are keyed by property name, so a name already present in
                    // ColumnFormats is overwritten.
                    context.Target.GetObjectType()
                        .ColumnFormats[property.Key] = inlineConstraint;
                }
            }

            if (context.Schema.Required != null)
            {
                // HiddenColumns receives a new list holding the required names, not the schema's
                // own collection.
                context.Target.GetObjectType().HiddenColumns = context.Schema.Required.ToList();
            }

            // Handle additionalProperties
            if (context.Schema.AdditionalProperties != null)
            {
                // Any non-null additionalProperties schema sets the flag, even an empty one.
                context.Target.GetObjectType().SetIsPublished(true);
            }

            context.AppliedRules.Add("ObjectProperties");
        }

        /// <summary>
        /// Maps a property schema to a type name. A reference gives its id, the five named types
        /// give themselves, and anything else gives any. Example: a reference to Pet gives Pet even
        /// when Type is set, type integer gives integer, and no type gives any.
        /// </summary>
        private string GetPropertyTypeString(OpenApiSchema schema)
        {
            if (schema.Reference != null)
            {
                return schema.Reference.Id;
            }

            if (schema.Type == "string")
                return "string";
            if (schema.Type == "number" || schema.Type == "integer")
                return schema.Type;
            if (schema.Type == "boolean")
                return "boolean";
            if (schema.Type == "array")
                return "array";
            if (schema.Type == "object")
                return "object";

            return "any";
        }
    }
}
