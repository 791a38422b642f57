/*
 * Maps a named component schema to an object definition in the shared type registry, using the
 * helpers of SchemaTypeMapperBase. ShouldEmitSchema answers false for any schema with allOf parts
 * and true otherwise. GenerateSchema derives the type name, reads the x-expandableFields list,
 * builds the properties and constraints, and registers the result under the schema name.
 */
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.Codegen;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.CodegenRules
{
    class DefaultSchemaTypeMapper : SchemaTypeMapperBase
    {
        public override int MaxDepth => 100;

        public DefaultSchemaTypeMapper(
            GenerationOptions typeRegistry,
            ISchemaClassifier typeKindDetermination,
            SchemaHelper schemaUtility)
            : base(
                  typeRegistry,
                  typeKindDetermination,
                  schemaUtility)
        {
        }

        public override bool ShouldEmitSchema(
            string schemaName,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // A null or empty AllOf list counts as no composition.
            if (schema.AllOf?.Count > 0)
            {
                return false;
            }
            return true;
        }

        public override void GenerateSchema(
            string schemaName,
            Microsoft.OpenApi.Models.OpenApiSchema schema)
        {
            // The registry key is the raw schema name, while TypeName is the converted name; for
            // example, a key starting with #/components/schemas/ goes straight to
            // IdentifierNaming.ToTypeName.
            var typeName = BuildSchemaRef(
                schemaName,
                schema);
            var expandableFields = GetExpandableFields(schema);
            var objectSchema = new ObjectSchema
		    {
		    RegularProperties = BuildProperties(
		        schema,
		        typeName,
		        expandableFields),
		    RequiredPropertyNames = schema.Required?.ToList() ?? new List<string>(),
		    AdditionalPropertiesAllowed = IsDictionaryAllowed(schema),
		    AdditionalPropertiesType = GetAdditionalPropertiesType(schema),
		    MinProperties = schema.MinProperties,
		    MaxProperties = schema.MaxProperties,
		    DefaultValue = ToAnyValue(schema.Default),
		    IsNullable = schema.Nullable,
		    DiscriminatorInfo = BuildDiscriminator(schema)
		};
            var definition = new SchemaDefinition
		{
		TypeName = typeName,
		ScriptName = schemaName,
		TypeKind = SchemaKind.Object,
		Object = objectSchema
		};
            // Nested types created while building the properties are already registered by the
            // time this entry is added.
            TypeRegistry.AddWithSource(schemaName, definition, schema);
        }
    }
}
