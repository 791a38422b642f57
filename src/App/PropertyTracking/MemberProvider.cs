/*
 * Turns a type's constructor parameters into ConstructorParameter descriptors. For each parameter
 * it decides whether it maps to a property of the type (modifier "public") or of a followed base
 * type ("protected"), and adds every matched property to the shared registry. Optionality and
 * decorators come from the type's relationship configs by position, and a nullable parameter type
 * also makes it optional.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

class MemberProvider : IMemberProvider
{
    private readonly ITypeDescriptorProvider _typeDescriptorProvider;
    private readonly IConstructorLookup _constructorLookup;
    private readonly ITypeFilter _typeFilter;
    private readonly IArgumentResolver _argumentResolver;
    private readonly PropertyRegistryBase usedMemberChecker;
    private readonly IKnownTypeRules _knownTypeRules;

    public MemberProvider(
        ITypeDescriptorProvider typeDescriptorProvider,
        IConstructorLookup constructorLookup,
        ITypeFilter typeFilter,
        IArgumentResolver argumentResolver,
        PropertyRegistryBase usedMemberChecker,
        IKnownTypeRules knownTypeRules)
    {
        _typeDescriptorProvider = typeDescriptorProvider;
        _constructorLookup = constructorLookup;
        _typeFilter = typeFilter;
        _argumentResolver = argumentResolver;
        this.usedMemberChecker = usedMemberChecker;
        _knownTypeRules = knownTypeRules;
    }

    public IEnumerable<ConstructorParameter> GetParameterDescriptors(Type type)
    {
        var members = _constructorLookup.GetConstructorParameters(type);
        var tsParameters = new List<ConstructorParameter>();

        // A base type is searched only when it exists, is not a known type, and is not excluded.
        var isFollowInternal = type.BaseType != null && !_knownTypeRules.IsKnownType(type.BaseType) && !_typeFilter.IsExcluded(type.BaseType);
        var resolution = _typeDescriptorProvider.ResolveNode(type);
        var hasConfigs = resolution != null && resolution.RelationshipConfigs.Any();
        var configs = resolution?.RelationshipConfigs.ToArray() ?? Array.Empty<ComponentDefinition>();

        for (var i = 0; i < members.Length; i++)
        {
            var name = members[i].Name;
            var type2 = members[i].ParameterType;
            // Resolves the arguments for constructor parameter index i. The same index drives the
            // lookup into configs below.
            var resolved = _argumentResolver.ResolveArguments(type, i);
            var attributeValue = resolved.InstanceValue;
            // When no instance value is resolved, property values are not read and a name match
            // alone is enough.
            var shouldCancelValue = attributeValue == null;
            var attributes = resolved.Arguments;
            // When configs exist, the parameter counts as a property if a resolved matched
            // property has exactly the same name.
            var isProperty = hasConfigs && resolved.MatchedProperties.Any(a => a.Name == name);

            if (isProperty)
            {
                var namedProperty = type.GetProperty(name);
                this.usedMemberChecker.Add(namedProperty);
            }
            if (!isProperty)
            {
                foreach (var property in type.GetProperties())
                {
                    var currentValue = shouldCancelValue ? null : property.GetValue(attributeValue);
                    // Property names are camel-cased before comparison, so property "UserId"
                    // matches parameter "userId". When an instance value exists, one of the
                    // resolved arguments must also equal that property's current value.
                    if (GetPropertyName(property.Name) == members[i].Name && (shouldCancelValue || attributes.Any(a => a != null && a.Equals(currentValue))))
                    {
                        isProperty = true;
                        this.usedMemberChecker.Add(property);
                        break;
                    }
                }
            }

            var isFollowInternalBody = false;
            if (isFollowInternal)
            {
                // Applies the same test to the base type's properties. A match here gives
                // "protected" only when the parameter was not already marked public.
                foreach (var property in type.BaseType!.GetProperties())
                {
                    var getValue = shouldCancelValue ? null : property.GetValue(attributeValue);
                    var isFindName = GetPropertyName(property.Name) == members[i].Name;
                    if (isFindName && (shouldCancelValue || attributes.Any(a => a != null && a.Equals(getValue))))
                    {
                        isFollowInternalBody = true;
                        this.usedMemberChecker.Add(property); 
                        break;
                    }
                }
            }

            var publicModifier = string.Empty;
            if (isProperty)
                publicModifier = "public";
            else if (isFollowInternalBody)
                publicModifier = "protected";

            var isNullable = TypeExtensions.IsNullableType(type2);
            // The config at the same index counts only when the array is long enough. With 2
            // configs and 3 parameters, the third is optional only if its type is nullable.
            var isOptional = (configs.Length > i && configs[i].IsOptional) | isNullable;
            var tsSignature = new ConstructorParameter(
                publicModifier,
                isNullable,
                isOptional,
                name,
                type2,
                configs.Length > i ? configs[i].Decorators : Array.Empty<string>());
            tsParameters.Add(tsSignature);
        }

        return tsParameters;
    }

    /// <summary>
    /// Lowercases only the first character, and expects a non-empty name.
    /// </summary>
    private static string GetPropertyName(string source)
    {
        return source.Substring(0, 1).ToLower() + source.Substring(1);
    }
}
