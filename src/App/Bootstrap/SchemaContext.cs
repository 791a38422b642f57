/*
 * Holds the state that one named OpenAPI schema carries through the rule handlers: the source
 * schema, the SchemaDefinition built from it, and the keys of the rules already applied to it.
 */
using System.Collections.Generic;
using Microsoft.OpenApi.Models;
using App.OpenApi.Models;

namespace App.Bootstrap
{
    internal class SchemaContext
    {
        public string Name { get; set; }
        public OpenApiSchema Schema { get; set; }
        public SchemaDefinition Target { get; set; }
        public HashSet<string> AppliedRules { get; set; } = new HashSet<string>();
        public bool IsResolved { get; set; }

        public SchemaContext(string typeName, OpenApiSchema schema)
        {
            Name = typeName;
            Schema = schema;
            // Both the source name and the display name of the target start as the type name.
            Target = new SchemaDefinition
            {
                SourceName = typeName,
                DisplayName = typeName,
            };
        }
    }
}
