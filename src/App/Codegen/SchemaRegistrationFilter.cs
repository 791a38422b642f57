/*
 * Decides whether an OpenAPI schema should be given a name in a schema registry, based on the kind
 * a classifier assigns to it. TryRegisterSchema asks the classifier for the kind and maps it to a
 * yes or no. On yes it calls the registry's NameSchema with the caller's name and returns true.
 * Arrays are named unless their items are a reference or a primitive. Free-form schemas are named
 * only when they carry some structure.
 */
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen
{
    internal class SchemaRegistrationFilter : ISchemaRegistrationPolicy
    {
        private readonly ISchemaRegistry registry;
        private readonly ISchemaClassifier classifier;

        public SchemaRegistrationFilter(ISchemaRegistry registry, ISchemaClassifier classifier)
        {
            this.registry = registry;
            this.classifier = classifier;
        }

        public bool TryRegisterSchema(OpenApiSchema schema, string name)
        {
            // A null schema returns false before the classifier or the registry is touched.
            if (schema == null)
            {
                return false;
            }
            SchemaKind kind = this.classifier.ResolveKind(schema);
            bool register;
            switch (kind)
            {
                case SchemaKind.AnyOf: register = true; break;
                // An array of referenced or primitive items is not named, but an array of inline
                // objects is; an array with null Items or a Type other than "array" is named.
                case SchemaKind.Array: register = !this.IsArrayOfReferencesOrPrimitives(schema); break;
                case SchemaKind.Enum: register = true; break;
                case SchemaKind.AllOf: register = true; break;
                case SchemaKind.OneOf: register = true; break;
                case SchemaKind.Object: register = true; break;
                case SchemaKind.Primitive: register = false; break;
                case SchemaKind.Reference: register = false; break;
                case SchemaKind.FreeForm: register = this.HasStructure(schema); break;
                // Any kind not listed above is not named.
                default: register = false; break;
            }
            if (register)
            {
                this.registry.NameSchema(name, schema);
                return true;
            }
            return false;
        }

        private bool IsArrayOfReferencesOrPrimitives(OpenApiSchema schema)
        {
            if (schema.Type != "array" || schema.Items == null)
            {
                return false;
            }
            // Referenced items are accepted here without classifying them.
            if (schema.Items.Reference != null)
            {
                return true;
            }
            return this.classifier.ResolveKind(schema.Items) == SchemaKind.Primitive;
        }

        private bool HasStructure(OpenApiSchema schema)
        {
            // A non-null AdditionalProperties is enough on its own.
            if (schema.AdditionalProperties != null)
            {
                return true;
            }
            // A null collection makes its comparison false, so only a non-empty one counts.
            if (schema.Properties?.Count > 0 || schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
