/*
 * Picks out the types a type document lists alongside a given type, and the alias names it adds as
 * members. Both methods read sources injected at construction and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

internal class DerivedTypeFinder : IDerivedTypeFinder {
    private readonly ITypeDescriptorProvider _typeDescriptorProvider;
    private readonly ContextRegistration _contextRegistration;
    private readonly IInterfaceSource _interfaceSource;
    private readonly ITypeCollector _typeCollector;
    private readonly IAliasSource _aliasSource;

    public DerivedTypeFinder(ITypeDescriptorProvider typeDescriptorProvider, ContextRegistration contextRegistration,
                             IInterfaceSource interfaceSource, ITypeCollector typeCollector, IAliasSource aliasSource) {
        _typeDescriptorProvider = typeDescriptorProvider;
        _contextRegistration = contextRegistration;
        _interfaceSource = interfaceSource;
        _typeCollector = typeCollector;
        _aliasSource = aliasSource;
    }

    /// <summary>
    /// With AllTypes generation, every collected type is returned unfiltered, including the
    /// requested type itself. Otherwise a candidate stays when it matches a resolved interface
    /// type, or when its base type does and it is not a generic parameter. Because &amp;&amp; binds
    /// tighter than ||, the generic-parameter check applies only to the base-type branch.
    /// </summary>
    public List<Type> FindDerivedTypes(Type type) {
        var types = _typeCollector.Collect();
        if (_contextRegistration.InterfaceGeneration == GenerationSettings.AllTypes) {
            return types.ToList();
        }

        return types.Where(candidate =>
                !TypeExtensions.IsEquivalentTo(type, candidate)
                && (_interfaceSource.ResolvedTypes.Any(x => TypeExtensions.IsEquivalentTo(x, candidate))
                    || _interfaceSource.ResolvedTypes.Any(x => TypeExtensions.IsEquivalentTo(x, candidate.BaseType)) && !candidate.IsGenericParameter))
            .ToList();
    }

    public List<string> FindMemberNames(Type type) {
        return _aliasSource.GetTypeNames()
            .Where(name => !TypeExtensions.IsEquivalentTo(type, _aliasSource.GetTypes().FirstOrDefault(x => x.Name == name)))
            .ToList();
    }
}
