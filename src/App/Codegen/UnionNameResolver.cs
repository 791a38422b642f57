/*
 * Derives type names for union schemas so that each name ends in "Union". A named schema goes
 * through the naming strategy's safe-identifier and type-name steps, loses one trailing OneOf,
 * AnyOf or AllOf, and gains the suffix if it is missing. An unnamed schema is named after up to
 * three of its composition members joined with "Or". Only GetUnionName caches its results per
 * schema; the other name methods recompute on every call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Abstractions;
using App.Files;
using App.OpenApi.Models;


namespace App.Codegen
{
    internal class UnionNameResolver : IUnionNameResolver
    {
        private readonly IReferenceResolver2 symbolNamingStrategy;
        private const string unionTypeSuffix = "Union";
        /// <summary>
        /// Keyed by schema object, so a null schema cannot be looked up and throws.
        /// </summary>
        private readonly Dictionary<SchemaDefinition, string> cachedResults = new Dictionary<SchemaDefinition, string>();

        public UnionNameResolver(IReferenceResolver2 symbolNamingStrategy)
        {
            this.symbolNamingStrategy = symbolNamingStrategy;
        }

        public string GetUnionName(SchemaDefinition schema)
        {
            if (cachedResults.TryGetValue(schema, out string cachedResult))
            {
                return cachedResult;
            }

            if (!string.IsNullOrEmpty(schema.TypeName))
            {
                string resolvedReferenceId = symbolNamingStrategy.GetSafeIdentifier(schema.TypeName);
                string resolvedSymbolName = symbolNamingStrategy.GetTypeName(resolvedReferenceId);
                // Example: a resolved name "PetOneOf" becomes "Pet" and then "PetUnion", while
                // "PetUnion" is kept as is.
                resolvedSymbolName = this.StripSubtypeSuffix(resolvedSymbolName);
                if (!resolvedSymbolName.EndsWith(unionTypeSuffix))
                {
                    resolvedSymbolName += unionTypeSuffix;
                }
                cachedResults[schema] = resolvedSymbolName;
                return resolvedSymbolName;
            }

            if (schema.GetComposition()?.GetEntries()?.Any() == true)
            {
                // Entries with empty values are skipped before the three-entry cap applies. If the
                // strategy maps members to Cat, Dog, Bird and Fish, the result is
                // "CatOrDogOrBirdUnion". If every entry is empty, the name is just "Union".
                IEnumerable<string> elements = schema.GetComposition().GetEntries().Where(item => !string.IsNullOrEmpty(item.GetValue())).Take(3).Select(this.GetProperName);
                string result = (string.Join("Or", elements) + unionTypeSuffix);
                cachedResults[schema] = result;
                return result;
            }

            // Schemas with neither a name nor composition entries all share this fixed name.
            string unknownResult = "UnknownUnion";
            cachedResults[schema] = unknownResult;
            return unknownResult;
        }

        public string GetUnionTypeNameOrNull(SchemaDefinition schema)
        {
            // Returns null for a missing schema or name; otherwise it uses the same pipeline as
            // GetUnionName, without caching.
            if (schema == null || string.IsNullOrEmpty(schema.TypeName))
            {
                return null;
            }

            string resolvedReferenceId = symbolNamingStrategy.GetSafeIdentifier(schema.TypeName);
            string resolvedSymbolName = symbolNamingStrategy.GetTypeName(resolvedReferenceId);
            resolvedSymbolName = this.StripSubtypeSuffix(resolvedSymbolName);
            if (!resolvedSymbolName.EndsWith(unionTypeSuffix))
            {
                return resolvedSymbolName + unionTypeSuffix;
            }

            return resolvedSymbolName;
        }

        public string NormalizeUnionName(string schemaReferenceId)
        {
            // Applies the same pipeline to a raw reference id, and gives null for null or empty
            // input.
            if (string.IsNullOrEmpty(schemaReferenceId))
            {
                return null;
            }

            string resolvedReferenceId = symbolNamingStrategy.GetSafeIdentifier(schemaReferenceId);
            string resolvedSymbolName = symbolNamingStrategy.GetTypeName(resolvedReferenceId);
            resolvedSymbolName = this.StripSubtypeSuffix(resolvedSymbolName);
            if (!resolvedSymbolName.EndsWith(unionTypeSuffix))
            {
                return resolvedSymbolName + unionTypeSuffix;
            }

            return resolvedSymbolName;
        }

        public bool IsUnionName(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                return false;
            }

            if (schemaName.EndsWith(unionTypeSuffix))
            {
                return true;
            }

            // A name with a subtype suffix also counts as a union, even without "Union".
            return prefixesAndSuffixes.Any(item => schemaName.EndsWith(item));
        }

        public string StripSubtypeSuffix(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                return schemaName;
            }

            // Suffixes are tried in array order and only the first match is removed, so
            // "AOneOfAllOf" becomes "AOneOf". A name equal to a suffix becomes empty, which the
            // callers then turn into "Union".
            foreach (string item in prefixesAndSuffixes)
            {
                if (schemaName.EndsWith(item))
                {
                    return schemaName.Substring(0, (schemaName.Length - item.Length));
                }
            }

            return schemaName;
        }

        private static readonly string[] prefixesAndSuffixes = new string[] { "OneOf", "AnyOf", "AllOf" };

        /// <summary>
        /// Member values go straight to GetTypeName, without the safe-identifier step used for
        /// schema names.
        /// </summary>
        private string GetProperName(CompositeMemberInfo member)
        {
            return symbolNamingStrategy.GetTypeName(member.GetValue());
        }
    }
}
