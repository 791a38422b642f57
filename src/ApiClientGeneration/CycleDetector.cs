using Abstractions;
using App.OpenApi.Models;
using System.Collections.Generic;

namespace ApiClientGeneration;

/// <summary>
/// Reports whether a schema can reach its own reference id again through compositions, array items,
/// dictionary values or object properties.
/// </summary>
internal class CycleDetector : ICycleDetector {
    public bool HasCycle(SchemaDefinition? schema) {
        return HasCycleCore(schema, new HashSet<string>());
    }

    private bool HasCycleCore(SchemaDefinition? schema, HashSet<string> exploring) {
        if (schema is null) {
            return false;
        }
        // Enums and schemas without a reference id cannot refer back to anything named, so they
        // end the walk.
        if (schema.Kind == SchemaKind.Enum ||
            schema.Kind == SchemaKind.FlagEnum) {
            return false;
        }
        if (string.IsNullOrEmpty(schema.ReferenceId)) {
            return false;
        }

        // The set holds only the schemas on the current path; each is removed on the way back up,
        // so only a true back-reference counts as a cycle.
        if (!exploring.Add(schema.ReferenceId)) {
            return true;
        }

        if (schema.GetComposition()?.GetMetadataList() != null) {
            foreach (var item in schema.GetComposition().GetMetadataList()) {
                if (HasCycleCore(item, exploring)) {
                    return true;
                }
            }
        }
        if (schema.GetArrayType()?.GetOptions() != null && HasCycleCore(schema.GetArrayType().GetOptions(), exploring)) {
            return true;
        }
        if (schema.GetDictionary()?.GetSchema() != null && HasCycleCore(schema.GetDictionary().GetSchema(), exploring)) {
            return true;
        }
        if (schema.GetObjectType()?.ColumnFormats != null) {
            foreach (var prop in schema.GetObjectType().ColumnFormats) {
                if (prop.Value.GetPrimary() != null && HasCycleCore(prop.Value.GetPrimary(), exploring)) {
                    return true;
                }
            }
        }
        exploring.Remove(schema.ReferenceId);
        return false;
    }
}
