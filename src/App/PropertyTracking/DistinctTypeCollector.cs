using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

internal class DistinctTypeCollector : ITypeListSource {
    private readonly IProjectContext _projectContext;
    private readonly IKnownTypeRules _knownTypeRules;

    public DistinctTypeCollector(IProjectContext projectContext, IKnownTypeRules knownTypeRules) {
        _projectContext = projectContext;
        _knownTypeRules = knownTypeRules;
    }

    /// <summary>
    /// Keeps only the project types that the known-type rules do not map, the ones a file imports,
    /// with one type per TypeEqualityComparer match, in first-seen order.
    /// </summary>
    public List<Type> GetDistinctTypes() {
        var result = _projectContext.Types.Where(x => !_knownTypeRules.IsKnownType(x)).Distinct(new TypeEqualityComparer()).ToList();
        return result;
    }
}
