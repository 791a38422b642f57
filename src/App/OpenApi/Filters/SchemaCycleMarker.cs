/*
 * Sets IsRootType on every schema in the dictionary. It is true when the schema's kind-specific
 * type names point at no other key of that dictionary. Primitive type names never count as
 * references, while a schema that names itself does count.
 */
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Flags the types that reference no other registered type.
    /// </summary>
    internal class SchemaCycleMarker : IRootTypeDetector
    {
        public void MarkSchemaCycles(Dictionary<string, SchemaDefinition> schemas)
        {
            // Snapshot of the keys. A name counts as a reference only if it matches one of them
            // exactly.
            var knownIds = new HashSet<string>(schemas.Keys);
            foreach (var kvp in schemas)
            {
                var schema = kvp.Value;
                schema.IsRootType = IsRootType(schema, knownIds);
            }
        }

        private bool IsRootType(SchemaDefinition schema, HashSet<string> knownIds)
        {
            switch (schema.Kind)
            {
                case SchemaKind.Primitive:
                case SchemaKind.Literal:
                case SchemaKind.FreeForm:
                    // These kinds carry no type names here, so they are always roots.
                    return true;
                case SchemaKind.Enum:
                    return true;
                case SchemaKind.Object:
                    if (schema.ObjectType?.Properties == null)
                    {
                        return true;
                    }
                    foreach (var property in schema.ObjectType.Properties.Values)
                    {
                        // Only each property's TypeName is examined. Example: properties {owner:
                        // "Owner", id: "string"} with an "Owner" key give false; with only
                        // "string" names they give true.
                        if (ReferencesKnownType(property.TypeName, knownIds))
                        {
                            return false;
                        }
                    }
                    return true;
                case SchemaKind.Array:
                    // A null ArrayType or MapType yields a null name, which counts as no
                    // reference, so the schema is a root.
                    return !ReferencesKnownType(schema.ArrayType?.ItemTypeName, knownIds);
                case SchemaKind.Map:
                    return !ReferencesKnownType(schema.MapType?.ValueTypeName, knownIds);
                case SchemaKind.Union:
                    if (schema.UnionType?.MemberTypeNames == null)
                    {
                        return true;
                    }
                    foreach (var memberName in schema.UnionType.MemberTypeNames)
                    {
                        if (ReferencesKnownType(memberName, knownIds))
                        {
                            return false;
                        }
                    }
                    return true;
                default:
                    // Any kind not listed above is treated as not a root.
                    return false;
            }
        }

        private bool ReferencesKnownType(string? typeName, HashSet<string> knownIds)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return false;
            }

            // Primitive names are excluded even if they appear among the dictionary keys.
            if (IsJavaScriptPrimitive(typeName))
            {
                return false;
            }

            return knownIds.Contains(typeName);
        }

        private bool IsJavaScriptPrimitive(string typeName)
        {
            return typeName == "string" || typeName == "integer" || typeName == "number" ||
                   typeName == "boolean" || typeName == "object" || typeName == "null";
        }
    }
}
