/*
 * Picks a SchemaKind for an OpenAPI schema by trying the injected rules from highest to lowest
 * priority and returning the kind given by the first rule that matches. Setting DEBUG_TYPEKIND to
 * "1" prints the schema's shape and the chosen rule.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    internal class SchemaTypeResolver : ISchemaClassifier
    {
        private readonly List<SchemaRuleBase> _rules;

        public SchemaTypeResolver(IEnumerable<SchemaRuleBase> rules)
        {
            // OrderByDescending is stable, so rules with equal Priority keep their supplied order:
            // priorities 5, 10, 5 are tried as 10, then the first 5, then the second.
            _rules = rules.OrderByDescending(r => r.Priority).ToList();
        }

        public SchemaKind ResolveKind(Microsoft.OpenApi.Models.OpenApiSchema? schema)
        {
            // Debug schema structure
            if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
            {
                Console.WriteLine("TypeKindDetermination for schema:");
                Console.WriteLine($"  Type: '{schema?.Type}'");
                Console.WriteLine($"  Has AdditionalProperties: {schema?.AdditionalProperties != null}");
                if (schema?.AdditionalProperties != null)
                {
                    Console.WriteLine($"    AdditionalProperties.Type: '{schema.AdditionalProperties.Type}'");
                }
                Console.WriteLine($"  Properties count: {schema?.Properties?.Count ?? 0}");
            }
            
            // The first match wins, so no lower-priority rule is consulted after it.
            foreach (var rule in _rules)
            {
                if (rule.Matches(schema))
                {
                    var kind = rule.GetKind(schema);
                    if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
                    {
                        Console.WriteLine($"  -> Matched rule: {rule.GetType().Name} => {kind}");
                    }
                    return kind;
                }
            }
            if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
            {
                Console.WriteLine($"  -> No rule matched, returning Unknown");
            }
            // Reached when the list is empty or no rule matches.
            return SchemaKind.Unknown;
        }
    }
}
