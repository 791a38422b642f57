/*
 * Decides whether two or more schemas named in an allOf list define a property of the same name in
 * ways that disagree. HasConflictingProperties first groups the properties of each reference it
 * can find by name, remembering which reference each came from. It then compares each later
 * definition of a name against the first one. A difference counts only when neither side is hidden
 * with a comment and the injected check recognises neither as a known reference; the first such
 * difference ends the search with true.
 */
using System.Collections.Generic;
using Abstractions;
using App.OpenApi.Models;

namespace ApiClientGeneration;

/// <summary>
/// Detects properties that are defined differently by several allOf references
/// </summary>
internal class DocumentationWriter : IDocumentationWriter
{
    private readonly ContextStore _contextStore;
    private readonly IKnownReferenceCheck _knownReferenceCheck;

    public DocumentationWriter(ContextStore contextStore, IKnownReferenceCheck knownReferenceCheck)
    {
        _contextStore = contextStore;
        _knownReferenceCheck = knownReferenceCheck;
    }

    public bool HasConflictingProperties(List<string> allOfRefs)
    {
        // Fewer than two references cannot conflict, so null, empty and single-entry lists return
        // false at once.
        if (allOfRefs == null || allOfRefs.Count <= 1)
            return false;

        // Maps each property name to every (reference, definition) pair that declares it, in allOf
        // order.
        var properties = new Dictionary<string, List<(string refId, PropertyDefinition property)>>();

        foreach (var refId in allOfRefs)
        {
            // References with no schema in the store are skipped rather than treated as conflicts.
            if (!_contextStore.schemaByName.TryGetValue(refId, out var refSchema))
                continue;

            if (refSchema.GetObjectType()?.Properties != null)
            {
                foreach (var prop in refSchema.GetObjectType().Properties)
                {
                    if (!properties.ContainsKey(prop.Key))
                    {
                        properties[prop.Key] = new List<(string, PropertyDefinition)>();
                    }
                    properties[prop.Key].Add((refId, prop.Value));
                }
            }
        }

        // Check for properties that exist in multiple refs with conflicting definitions
        foreach (var kvp in properties)
        {
            if (kvp.Value.Count > 1)
            {
                var first = kvp.Value[0].property;
                string firstTitle = first.GetTitle();
                bool firstEnabled = first.GetIsEnabled();
                string firstDescription = first.GetDescription();

                for (int i = 1; i < kvp.Value.Count; i++)
                {
                    var current = kvp.Value[i].property;
                    string currentTitle = current.GetTitle();
                    bool currentEnabled = current.GetIsEnabled();
                    string currentDescription = current.GetDescription();

                    // Titles and enabled flags must match, but descriptions are compared only when
                    // the first definition is enabled. For example, two disabled definitions with
                    // the same title and different descriptions are not a difference.
                    if (firstTitle != currentTitle ||
                        firstEnabled != currentEnabled ||
                        firstEnabled && firstDescription != currentDescription)
                    {
                        // A definition that is hidden and carries a comment exempts the pair from
                        // counting as a conflict.
                        bool firstIsCandidate = first.GetIsHidden() && first.GetComment() != null;
                        bool currentIsCandidate = current.GetIsHidden() && current.GetComment() != null;

                        if (!(firstIsCandidate || currentIsCandidate) &&
                            !_knownReferenceCheck.IsKnownReference(first) &&
                            !_knownReferenceCheck.IsKnownReference(current))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }
}
