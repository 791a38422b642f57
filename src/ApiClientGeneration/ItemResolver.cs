/*
 * Turns union and intersection schemas into named extracted types for code generation. Resolve
 * filters the schemas, groups them by their provided name and merges each group into one schema.
 * It then gives each merged schema a case-insensitively unique name and marks it inline when the
 * cycle detector finds a self-reference. A second pass fills each type's member references and
 * records in the returned PlanResult which helper kinds the types need.
 */
using Abstractions;
using App.Files;
using App.OpenApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiClientGeneration;

internal class ItemResolver(
    ContextStore _contextStore,
    IReferenceResolver2 _referenceResolver,
    ITypeReferenceResolver _typeReferenceResolver,
    ICycleDetector _cycleDetector,
    App.Codegen.IUnionNameResolver _nameProvider
) : IExtractedTypeMapper {
    /// <summary>
    /// Reference ids of schemas found cyclic; the set lives on the instance, so it accumulates
    /// across Resolve calls.
    /// </summary>
    private readonly HashSet<string> _cyclicIds = new HashSet<string>();

    public PlanResult Resolve(List<SchemaDefinition> schemas) {
        var result = new PlanResult();
        // Only union and intersection schemas that are not response nodes become named types; schemas whose
        // provided name is empty are dropped, and the rest are grouped by that name so duplicates
        // share one entry.
        var groups = schemas
            .Where(schema => schema.Kind == SchemaKind.Union || schema.Kind == SchemaKind.Intersection)
            .Where(schema => !SchemaTypeHelpers.IsResponseSchemaNode(schema))
            .ToList()
            .Select(ToNamedUnion)
            .Where(named => !string.IsNullOrEmpty(named.Name))
            .GroupBy(named => named.Name)
            .Select(group => group.Select(named => named.Union).ToList())
            .ToList();
        // Comparison ignores case, so with "Pet" already used, "pet" becomes "pet2".
        var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var extractedTypes = new List<IExtractedType>();
        foreach (var group in groups) {
            // The base name is recomputed from the merged schema rather than taken from the
            // grouping key.
            var schema = group.Count > 1 ? MergeDuplicates(group) : group.First();
            var baseName = _nameProvider.GetUnionName(schema);
            var uniqueName = MakeUnique(baseName, usedNames);
            // The unique name is written back onto the schema object itself.
            schema.SourceName = uniqueName;
            var extracted = new IExtractedType();
            extracted.WriteDefinition(schema);
            extracted.WriteName(uniqueName);
            extracted.WriteEntries(new List<ITypeReference>());
            // A schema that can reach its own reference id is flagged inline, which later adds the
            // Recursive helper kind.
            extracted.WriteIsInline(_cycleDetector.HasCycle(schema));
            if (extracted.ReadIsInline()) {
                _cyclicIds.Add(schema.ReferenceId);
            }
            extractedTypes.Add(extracted);
        }
        // References are collected in a separate pass, only after every group has its unique
        // SourceName.
        foreach (var extracted in extractedTypes) {
            CollectReferences(extracted);
            result.GetGroups().Add(extracted);
            CollectFlags(result.GetFlags(), extracted);
        }
        return result;
    }

    /// <summary>
    /// Fills entries from the composition's metadata list when it has items, otherwise from its
    /// members; anything that resolves to null is skipped.
    /// </summary>
    private void CollectReferences(IExtractedType extracted) {
        var schema = extracted.ReadDefinition();
        if (schema.GetComposition()?.GetMetadataList()?.Any() == true) {
            foreach (var part in schema.GetComposition().GetMetadataList()) {
                if (part != null) {
                    var reference = _typeReferenceResolver.ToTypeInfo(part);
                    if (reference != null) {
                        // The "intersection:" prefix marks the reference so CollectFlags requests
                        // the Intersection helper.
                        if (!string.IsNullOrEmpty(part.ReferenceId) && part.ReferenceId.StartsWith("intersection:")) {
                            reference.IsIntersection = true;
                        }
                        extracted.ReadEntries().Add(reference);
                    }
                }
            }
        } else if (schema.Composition?.Members?.Any() == true) {
            foreach (var member in schema.Composition.Members) {
                var reference = _typeReferenceResolver.ToTypeInfo(member);
                if (reference != null) {
                    extracted.ReadEntries().Add(reference);
                }
            }
        }
    }

    /// <summary>
    /// Orders schemas in rounds, keeping input order within each round: a schema is ready once no
    /// object-kind part of it is still waiting. For A with object part B, round one yields B and
    /// round two yields A. If a round finds nothing ready, as with mutual references, the rest are
    /// appended unchanged.
    /// </summary>
    private List<SchemaDefinition> OrderByDependencies(List<SchemaDefinition> schemas) {
        var ordered = new List<SchemaDefinition>();
        var remaining = new List<SchemaDefinition>(schemas);
        var orderedNames = new HashSet<string>();
        while (remaining.Any()) {
            var ready = remaining.Where(schema => !HasPendingDependency(schema, remaining, orderedNames)).ToList();
            if (!ready.Any()) {
                ordered.AddRange(remaining);
                break;
            }
            foreach (var schema in ready) {
                ordered.Add(schema);
                orderedNames.Add(schema.ReferenceId);
                remaining.Remove(schema);
            }
        }
        return ordered;
    }

    /// <summary>
    /// Only object-kind parts count, and only while a schema with the same reference id is still
    /// remaining and not yet ordered.
    /// </summary>
    private bool HasPendingDependency(SchemaDefinition schema, List<SchemaDefinition> remaining, HashSet<string> visited) {
        IEnumerable<SchemaDefinition>? parts = schema.GetComposition()?.GetMetadataList();
        return (parts ?? Enumerable.Empty<SchemaDefinition>()).Any(child =>
            child?.Kind == SchemaKind.Object &&
            !visited.Contains(child.ReferenceId) &&
            remaining.Any(other => other.ReferenceId == child.ReferenceId));
    }

    /// <summary>
    /// Merges into the first schema in place. Its entries become the de-duplicated metadata parts
    /// of all duplicates, or their de-duplicated members if none has parts.
    /// </summary>
    private SchemaDefinition MergeDuplicates(List<SchemaDefinition> duplicates) {
        var first = duplicates.First();
        if (duplicates.Count == 1) {
            return first;
        }
        var members = new List<CompositeMemberInfo>();
        var parts = new List<SchemaDefinition>();
        foreach (var duplicate in duplicates) {
            if (duplicate.Composition != null) {
                if (duplicate.Composition.Members != null) {
                    members.AddRange(duplicate.Composition.Members);
                }
                if (duplicate.GetComposition().GetMetadataList() != null) {
                    parts.AddRange(duplicate.GetComposition().GetMetadataList());
                }
            }
        }
        if (first.Composition == null) {
            first.Composition = new CompositionSchema();
        }
        if (parts.Any()) {
            // Keys fall back from reference id to name, and the first of each key wins. With both
            // null, a fresh Guid gives each part its own group, so such parts are never merged.
            var distinctParts = parts
                .GroupBy(part => part?.ReferenceId ?? part?.Name ?? Guid.NewGuid().ToString())
                .Select(group => group.First())
                .ToList();
            first.GetComposition().SetEntries(distinctParts);
        } else if (members.Any()) {
            var distinctMembers = members
                .GroupBy(member => member?.GetValue() ?? member?.GetName() ?? Guid.NewGuid().ToString())
                .Select(group => group.First())
                .ToList();
            first.GetComposition().SetEntries(distinctMembers);
        }
        return first;
    }

    /// <summary>
    /// Tries the name as is, then appends 2, 3 and so on: with Pet and Pet2 taken, the next Pet
    /// becomes Pet3.
    /// </summary>
    private string MakeUnique(string name, HashSet<string> usedNames) {
        if (usedNames.Add(name)) {
            return name;
        }
        var suffix = 2;
        string candidate;
        do {
            candidate = string.Format("{0}{1}", name, suffix);
            suffix++;
        } while (!usedNames.Add(candidate));
        return candidate;
    }

    private void CollectFlags(HashSet<HelperTypeKind> target, IExtractedType extracted) {
        if (extracted.ReadEntries().Any(reference => reference.IsIntersection)) {
            target.Add(HelperTypeKind.Intersection);
        }
        if (extracted.ReadIsInline()) {
            target.Add(HelperTypeKind.Recursive);
        }
    }

    /// <summary>
    /// The name paired here is the grouping key in Resolve; an empty name drops the schema.
    /// </summary>
    private NamedUnion<SchemaDefinition, string> ToNamedUnion(SchemaDefinition schema) {
        return new NamedUnion<SchemaDefinition, string>(schema, _nameProvider.GetUnionName(schema));
    }
}
