#pragma warning disable 169
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;
namespace App.Codegen {
    /// <summary>
    /// Walks every component schema and names inline oneOf, anyOf and not members by their
    /// reference path, so each can become a separate contract. allOf members are walked but never
    /// named themselves.
    /// </summary>
    internal class NestedSchemaWalker : ITagSorter
    {
        private readonly ISchemaRegistry _schemaRegistry;
        private readonly GenerationOptions _generationOptions;
        public NestedSchemaWalker(ISchemaRegistry schemaRegistry, GenerationOptions generationOptions)
        {
            _schemaRegistry = schemaRegistry;
            _generationOptions = generationOptions;
        }

        public void PostProcess(OpenApiDocument document)
        {
            ProcessComponentSchemas(document);
        }

        private void ProcessComponentSchemas(OpenApiDocument apiManifest)
        {
            if (apiManifest.Components?.Schemas == null)
                return;

            foreach (var schemaPair in apiManifest.Components.Schemas)
            {
                var schemaName = schemaPair.Key;
                var schema = schemaPair.Value;

                // Build the reference path for this schema
                var referencePath = "#/components/schemas/" + schemaName;

                // Recursively process the schema
                ProcessSchema(schema, referencePath);
            }
        }

        private void ProcessSchema(OpenApiSchema schema, string path)
        {
            // Process allOf items
            if (schema.AllOf != null)
            {
                // Referenced allOf members are skipped; inline ones are only descended into, so
                // compositions nested inside them still get named.
                for (int i = 0; i < schema.AllOf.Count; i++)
                {
                    var allOfItem = schema.AllOf[i];
                    if (allOfItem.Reference == null)
                    {
                        var allOfPath = $"{path}/allOf/{i}";
                        ProcessSchema(allOfItem, allOfPath);
                    }
                }
            }

            // Process oneOf items
            if (schema.OneOf != null && schema.OneOf.Count > 1)
            {
                // Runs only with at least two oneOf members, so a single inline member is neither
                // named nor walked.
                for (int i = 0; i < schema.OneOf.Count; i++)
                {
                    var oneOfItem = schema.OneOf[i];
                    // Skip references and oneOf items that only combine references through allOf
                    if (oneOfItem.Reference == null && !IsAllOfReferenceComposition(oneOfItem))
                    {
                        // Register the inline schema under its path
                        var oneOfPath = $"{path}/oneOf/{i}";
                        // Names take the form of a path, e.g. "#/components/schemas/Pet/oneOf/1"
                        // for the second member of Pet.
                        _schemaRegistry.NameSchema(oneOfPath, oneOfItem);
                        ProcessSchema(oneOfItem, oneOfPath);
                    }
                }
            }

            // Process anyOf items
            if (schema.AnyOf != null && schema.AnyOf.Count > 1)
            {
                for (int i = 0; i < schema.AnyOf.Count; i++)
                {
                    var anyOfItem = schema.AnyOf[i];
                    // Skip references and anyOf items that only combine references through allOf
                    if (anyOfItem.Reference == null && !IsAllOfReferenceComposition(anyOfItem))
                    {
                        // Register the inline schema under its path
                        var anyOfPath = $"{path}/anyOf/{i}";
                        _schemaRegistry.NameSchema(anyOfPath, anyOfItem);
                        ProcessSchema(anyOfItem, anyOfPath);
                    }
                }
            }

            // Process not item
            if (schema.Not != null && schema.Not.Reference == null)
            {
                // Unlike oneOf and anyOf, an inline not schema is named even though it stands
                // alone.
                var notPath = path + "/not";
                _schemaRegistry.NameSchema(notPath, schema.Not);
                ProcessSchema(schema.Not, notPath);
            }
        }

        /// <summary>
        /// True only for a schema whose sole content is a non-empty allOf made entirely of
        /// references, e.g. allOf [$ref A, $ref B] with no type, properties, enum, oneOf or anyOf.
        /// Such a member is skipped rather than named.
        /// </summary>
        private bool IsAllOfReferenceComposition(OpenApiSchema schema)
        {
            // Check if the item is an allOf composition (nested composition)
            if (schema.AllOf != null && schema.AllOf.Count > 0)
            {
                // Check if the schema is otherwise empty (no properties, oneOf, anyOf, etc.)
                if (schema.Properties?.Count > 0 ||
                    schema.OneOf?.Count > 0 ||
                    schema.AnyOf?.Count > 0 ||
                    !string.IsNullOrEmpty(schema.Type) ||
                    schema.Enum?.Count > 0)
                {
                    return false; // Has other content, not purely allOf
                }

                // Check if allOf contains only references
                // If all items in allOf are references, it's a typical oneOf variant pattern
                return schema.AllOf.All(s => s.Reference != null);
            }

            // No allOf, or an empty one, never counts as a reference composition.
            return false;
        }
    }
}
