/*
 * Seeds the registry with built-in types so that later lookups by plain type name succeed: six
 * primitive names, a generic "object" entry and a "dictionary" entry. Reset can run more than
 * once, because each registration first probes the registry and leaves any entry already present
 * under that name untouched. Each entry is added along with a small OpenAPI schema whose Type
 * matches the entry name, or "object" for the two Any-kind entries.
 */
namespace App.Codegen
{
    internal class PrimitiveTypeRegistrar : global::App.Bootstrap.IInitializationStep
    {
        private readonly global::App.OpenApi.Models.GenerationOptions registry;
        public PrimitiveTypeRegistrar(global::App.OpenApi.Models.GenerationOptions registry)
        {
            this.registry = registry;
        }

        /// <summary>Initialize all primitive types that should be available</summary>
        public void Reset()
        {
            RegisterPrimitive("string");
            RegisterPrimitive("integer");
            RegisterPrimitive("number");
            RegisterPrimitive("boolean");
            RegisterPrimitive("null");
            // Both the registry key and the OpenAPI Type are "Date" with a capital D, and
            // GetFormat gives it "date-time".
            RegisterPrimitive("Date");

            // Always ensure basic object type exists
            RegisterObjectType();

            // Create a dictionary type (Key-Value structure)
            RegisterDictionaryType();
        }

        private void RegisterPrimitive(string name)
        {
            // Skip if schema already exists
            if (Exists(name))
            {
                return;
            }

            // Create primitive type definition
            var definition = new global::App.OpenApi.Models.SchemaDefinition { SourceName = name, DisplayName = name };
            definition.SetKind(global::App.OpenApi.Models.SchemaKind.Primitive);
            var facet = new global::App.OpenApi.Models.FormatFacet();
            facet.SetName(GetFormat(name));
            // Only "null" gets a negated facet, and GetFormat gives it no format name.
            facet.SetIsNegated(name == "null");
            definition.SetFormat(facet);

            // Create corresponding OpenAPI schema
            var openApiSchema = new Microsoft.OpenApi.Models.OpenApiSchema { Type = name };
            registry.AddWithSource(name, definition, openApiSchema);
        }

        private void RegisterObjectType()
        {
            if (Exists("object"))
            {
                return;
            }

            var definition = new global::App.OpenApi.Models.SchemaDefinition { SourceName = "object", DisplayName = "object" };
            definition.SetKind(global::App.OpenApi.Models.SchemaKind.Any);
            var annotation = new global::App.OpenApi.Models.Annotation();
            annotation.SetSection(global::App.OpenApi.Models.AnnotationKind.Any);
            annotation.SetIsSealed(false);
            annotation.SetPrefix("Generic object type");
            definition.SetAnnotation(annotation);
            registry.AddWithSource("object", definition, new Microsoft.OpenApi.Models.OpenApiSchema { Type = "object" });
        }

        private void RegisterDictionaryType()
        {
            if (Exists("dictionary"))
            {
                return;
            }

            var definition = new global::App.OpenApi.Models.SchemaDefinition { SourceName = "dictionary", DisplayName = "dictionary" };
            definition.SetKind(global::App.OpenApi.Models.SchemaKind.Any);
            var annotation = new global::App.OpenApi.Models.Annotation();
            annotation.SetSection(global::App.OpenApi.Models.AnnotationKind.Any);
            annotation.SetIsSealed(false);
            annotation.SetPrefix("Dictionary/map type");
            definition.SetAnnotation(annotation);
            // Its OpenAPI schema has Type "object", the same as the generic object entry; only the
            // registry keys tell the two apart.
            registry.AddWithSource("dictionary", definition, new Microsoft.OpenApi.Models.OpenApiSchema { Type = "object" });
        }

        private bool Exists(string name)
        {
            // Presence is tested by lookup. A KeyNotFoundException from Get means absent; any
            // other exception propagates out of Reset.
            try
            {
                registry.Get(name);
                return true;
            }
            catch (global::System.Collections.Generic.KeyNotFoundException)
            {
                return false;
            }
        }

        private string GetFormat(string name)
        {
            // Integer maps to "int32" and number to "double"; "null" and any unlisted name get
            // null.
            return name switch
            {
                "string" => "string",
                "integer" => "int32",
                "number" => "double",
                "boolean" => "boolean",
                "Date" => "date-time",
                "null" => null,
                _ => null,
            };
        }
    }
}
