/*
 * Holds the extracted types and helper kinds that one resolve pass produces.
 */
using System.Collections.Generic;

namespace Abstractions;

internal class PlanResult {
    private readonly List<IExtractedType> _groups = [];
    public List<IExtractedType> GetGroups() => _groups;
    private readonly HashSet<HelperTypeKind> _flags = [];
    public HashSet<HelperTypeKind> GetFlags() => _flags;
}
