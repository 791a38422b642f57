#pragma warning disable 169
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;
namespace App.Codegen {
    /// <summary>
    /// Registers component schemas under their reference path. It leaves out simple dictionaries
    /// whose value schema is a referenced empty schema.
    /// </summary>
    internal class AdditionalPropertiesInliner : ISchemaResolver
    {
        private readonly ISchemaRegistry _schemaRegistry;
        private readonly GenerationOptions _generationOptions;
        private readonly Dictionary<string, string> _resolvedNames = new Dictionary<string, string>();
        public AdditionalPropertiesInliner(ISchemaRegistry schemaRegistry, GenerationOptions generationOptions)
        {
            _schemaRegistry = schemaRegistry;
            _generationOptions = generationOptions;
        }

        public void Process(OpenApiDocument document)
        {
            if (document.Components?.Schemas == null)
                return;

            // First pass: identify simple dictionary schemas that will be replaced
            var schemasToRemove = new HashSet<string>();
            // This pass only reads. Nothing is removed from Components.Schemas; the marked names
            // are just not registered below.
            foreach (var schemaPair in document.Components.Schemas)
            {
                if (IsSimpleDictionary(schemaPair.Value, document))
                {
                    schemasToRemove.Add(schemaPair.Key);
                }
            }

            // Second pass: register the remaining schemas
            foreach (var schemaPair in document.Components.Schemas)
            {
                // Skip schemas we marked for removal
                if (schemasToRemove.Contains(schemaPair.Key))
                    continue;

                // Build the reference path for this schema
                var referencePath = "#/components/schemas/" + schemaPair.Key;

                // Register the schema under its reference path
                _schemaRegistry.NameSchema(referencePath, schemaPair.Value);
            }
        }

        /// <summary>
        /// Checks if a schema is a simple dictionary that should be replaced with inline references
        /// </summary>
        private bool IsSimpleDictionary(OpenApiSchema schema, OpenApiDocument document)
        {
            // Check if schema has additionalProperties and no properties
            if (schema.AdditionalProperties == null ||
                (schema.Properties != null && schema.Properties.Count > 0))
            {
                // No additionalProperties, or fixed properties present: not a pure dictionary.
                return false;
            }

            // If additionalProperties is a reference, check if the referenced schema is empty
            if (schema.AdditionalProperties.Reference != null)
            {
                // The Id is looked up only among component schemas. For example,
                // additionalProperties: $ref Any, where Any is {}, marks the dictionary for
                // skipping. An Id that is not found leaves it registered.
                var refId = schema.AdditionalProperties.Reference.Id;
                if (document.Components?.Schemas != null &&
                    document.Components.Schemas.TryGetValue(refId, out var referencedSchema))
                {
                    return IsEmptySchema(referencedSchema);
                }
            }
            // Inline additionalProperties, even an empty one, never makes the schema a simple
            // dictionary.
            return false;
        }

        /// <summary>
        /// Determines if a schema carries no type or content information
        /// </summary>
        private bool IsEmptySchema(OpenApiSchema schema)
        {
            // Check if it has no meaningful type or content information
            return string.IsNullOrEmpty(schema.Type) &&
                   (schema.Properties == null || schema.Properties.Count == 0) &&
                   (schema.Enum == null || schema.Enum.Count == 0) &&
                   (schema.OneOf == null || schema.OneOf.Count == 0) &&
                   (schema.AnyOf == null || schema.AnyOf.Count == 0) &&
                   (schema.AllOf == null || schema.AllOf.Count == 0) &&
                   schema.Items == null &&
                   schema.AdditionalProperties == null &&
                   schema.Nullable == false &&
                   schema.Minimum == null &&
                   schema.Maximum == null &&
                   string.IsNullOrEmpty(schema.Pattern) &&
                   string.IsNullOrEmpty(schema.Format);
        }
    }
}
