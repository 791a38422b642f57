/*
 * Builds the super(...) call text for a type whose base type is present, not known, and not
 * excluded, and returns the base constructor's parameter types. For each base parameter it looks
 * for a current constructor parameter whose resolved properties share a name with the base's. When
 * found, it uses that parameter's name and registers the matched base property. Otherwise it falls
 * back to a unique type match, or else "undefined". Arguments are sorted non-nullable first before
 * being joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking;

class SuperCallBuilder : IConstructorBodyBuilder
{
    private readonly IArgumentResolver _argumentResolver;
    private readonly PropertyRegistryBase _propertyRegistry;
    private readonly IConstructorLookup _constructorLookup;
    private readonly ITypeFilter _typeFilter;
    private readonly IKnownTypeRules _knownTypeRules;

    public SuperCallBuilder(
        IArgumentResolver argumentResolver,
        PropertyRegistryBase propertyRegistry,
        IConstructorLookup constructorLookup,
        ITypeFilter typeFilter,
        IKnownTypeRules knownTypeRules)
    {
        _argumentResolver = argumentResolver;
        _propertyRegistry = propertyRegistry;
        _constructorLookup = constructorLookup;
        _typeFilter = typeFilter;
        _knownTypeRules = knownTypeRules;
    }

    public Tuple<string, IEnumerable<Type>> BuildSuperCall(Type type)
    {
        var hasBaseCall = type.BaseType != null && !_knownTypeRules.IsKnownType(type.BaseType) && !_typeFilter.IsExcluded(type.BaseType);
        var baseFillSource = new StringBuilder();
        var typeList = new List<Type>();
        var usedSetterSources = new List<Tuple<Type, string>>();

        if (hasBaseCall)
        {
            var parameterList = _constructorLookup.GetConstructorParameters(type.BaseType!);
            if (parameterList.Length == 0)
            {
                // The leading "\n\r  " is stripped by ConstructorModelBuilder, which then sees
                // "super();" and builds an empty argument container.
                baseFillSource.Append("\n\r  super();");
            }
            else
            {
                baseFillSource.Append("super(");
                var currentParameterList = _constructorLookup.GetConstructorParameters(type);
                for (var i = 0; i < parameterList.Length; i++)
                {
                    var baseParameter = parameterList[i];
                    var baseParameterType = baseParameter.ParameterType;
                    typeList.Add(baseParameterType);

                    var defaultValue = "undefined";
                    // Base arguments are resolved once per base index, then compared against each
                    // current parameter's resolution in turn.
                    var baseValues = _argumentResolver.ResolveArguments(type.BaseType!, i);
                    for (var parameterIndex = 0; parameterIndex < currentParameterList.Length; parameterIndex++)
                    {
                        var currentValues = _argumentResolver.ResolveArguments(type, parameterIndex);
                        var baseMembers = baseValues.MatchedProperties;
                        var currentMembers = currentValues.MatchedProperties;

                        // The first current parameter with any same-named property wins, and the
                        // loop stops there.
                        if (baseMembers != null && currentMembers != null && baseMembers.Any(a => this.IsMapping(currentMembers, a)) )
                        {
                            var currentObject = currentParameterList[parameterIndex];
                            defaultValue = currentObject.Name;
                            var mappingMember = baseMembers.First(a => this.IsMapping(currentMembers, a));
                            _propertyRegistry.Add(mappingMember);
                            break;
                        }
                    }

                    // Falls back to a type match only when exactly one current parameter has the
                    // base parameter's type. Two string parameters, for example, leave
                    // "undefined".
                    if ("undefined" == defaultValue && currentParameterList.Count(a => a.ParameterType == baseParameterType) == 1)
                    {
                        defaultValue = currentParameterList.Single(a => a.ParameterType == baseParameterType).Name;
                    }

                    usedSetterSources.Add(new Tuple<Type, string>(baseParameterType, defaultValue));
                }

                // This sort reorders the written arguments, while typeList keeps the base
                // constructor's original order.
                usedSetterSources = usedSetterSources.OrderBy(a => App.Extensions.TypeExtensions.IsNullableType(a.Item1)).ToList();
                for (var i = 0; i < usedSetterSources.Count; i++)
                {
                    var usedSetterSource = usedSetterSources[i];
                    baseFillSource.Append(usedSetterSource.Item2);
                    // usedSetterSources has one entry per base parameter, so this yields "a, b"
                    // without a trailing separator.
                    if (i + 1 < parameterList.Length && parameterList.Length > 1)
                        baseFillSource.Append(", ");
                }
                baseFillSource.Append(");");
            }
        }

        return new Tuple<string, IEnumerable<Type>>(baseFillSource.ToString(), typeList);
    }

    /// <summary>
    /// True when the list contains a property with the same name; types are not compared.
    /// </summary>
    private bool IsMapping(List<PropertyInfo> baseMembers, PropertyInfo currentProperty)
    {
        return baseMembers.Any(a => a.Name == currentProperty.Name);
    }
}
