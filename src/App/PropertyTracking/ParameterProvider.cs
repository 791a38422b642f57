/*
 * Chooses the constructor parameters used for a type. A resolved node explicitly marked not
 * optional gives none. Relationship configs, when present, are cast to ParameterInfo and returned
 * as they are. Otherwise the node's setting decides whether a real constructor is read, or, when
 * that setting is unset, the registration's predicate or the presence of a constructor selector
 * decides.
 */
using System;
using System.Linq;
using System.Reflection;
using Annotations;
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

class ParameterProvider : IConstructorLookup
{
    /// <summary>
    /// Includes non-public constructors, so protected or private constructors can also be found.
    /// </summary>
    private const BindingFlags ConstructorFlags = BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    private readonly ITypeDescriptorProvider _typeDescriptorProvider;
    private readonly ContextRegistration _contextRegistration;

    public ParameterProvider(
        ITypeDescriptorProvider typeDescriptorProvider,
        ContextRegistration contextRegistration)
    {
        _typeDescriptorProvider = typeDescriptorProvider;
        _contextRegistration = contextRegistration;
    }

    public ParameterInfo[] GetConstructorParameters(Type type)
    {
        var resolution = _typeDescriptorProvider.ResolveNode(type);
        if (resolution != null)
        {
            var isOptional = resolution.GetIsOptional();
            // An explicit false from GetIsOptional short-circuits everything, including configs.
            if (isOptional.HasValue && !isOptional.Value)
                return Array.Empty<ParameterInfo>();
        }

        if (resolution != null && resolution.RelationshipConfigs.Any())
            return resolution.RelationshipConfigs.Cast<ParameterInfo>().ToArray();

        // Any explicit false has already returned, so a value present here means true.
        var configured = resolution?.GetIsOptional();
        bool useConstructor;
        if (!configured.HasValue)
        {
            var predicate = _contextRegistration.ShouldExcludeType;
            // Without a predicate, a constructor is read only when a selector is registered.
            useConstructor = predicate == null
                ? _contextRegistration.ConstructorSelector != null
                : predicate(type);
        }
        else
        {
            useConstructor = configured.GetValueOrDefault();
        }

        ParameterInfo[]? parameters = null;
        if (useConstructor)
        {
            var constructor = _contextRegistration.ConstructorSelector != null
                ? _contextRegistration.ConstructorSelector(type)
                : type.GetConstructors(ConstructorFlags).FirstOrDefault();
            parameters = constructor?.GetParameters();
        }
        // Returns an empty array, never null, when no constructor is used or none is found.
        return parameters ?? Array.Empty<ParameterInfo>();
    }
}
