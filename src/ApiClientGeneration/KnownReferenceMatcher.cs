using System.Linq;
using Abstractions;
using App.OpenApi.Models;

namespace ApiClientGeneration;

internal class KnownReferenceMatcher : IKnownReferenceCheck {
    private readonly ContextStore _typeNameOptions;

    public KnownReferenceMatcher(
        ContextStore typeNameOptions) {

        _typeNameOptions = typeNameOptions;
    }

    /// <summary>
    /// A property is known when its declared schema name matches an operation group's schema name,
    /// or its reference is among the resolved references.
    /// </summary>
    public bool IsKnownReference(PropertyDefinition? p) {
        // A missing property, missing declared schema or empty name all count as unknown rather
        // than failing.
        if (p?.GetPrimary() == null) {
            return false;
        }

        var schemaRef = p.GetPrimary().Name;

        if (string.IsNullOrEmpty(schemaRef)) {
            return false;
        }

        // Check if it matches the schema name of a known group
        if (_typeNameOptions.refList.Any(e => e.SchemaName == schemaRef)) {
            return true;
        }

        // Check if it's a reference to a resolved schema
        if (!string.IsNullOrEmpty(p.GetPrimary().DisplayName) &&
            _typeNameOptions.typeByName.ContainsKey(p.GetPrimary().DisplayName)) {
            return true;
        }

        return false;
    }
}
