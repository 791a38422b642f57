using System.Collections.Generic;
using App.OpenApi.Models;

namespace Abstractions;

/// <summary>
/// Properties and required property names of a schema after merging its allOf references
/// </summary>
internal class FilterResult
{
    /// <summary>
    /// Keyed by property name. The schema's own entries come first, and inherited ones never
    /// replace them.
    /// </summary>
    public Dictionary<string, PropertyDefinition> Properties { get; set; }

    public HashSet<string> RequiredNames { get; set; }
}
