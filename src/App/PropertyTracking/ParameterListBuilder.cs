/*
 * Formats a type's constructor parameters into one parameter-list string with numbered
 * placeholders. It also returns the parameter types in the same order, so placeholder {i}
 * corresponds to the i-th returned type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Extensions;

namespace App.PropertyTracking;

class ParameterListBuilder : IParameterListBuilder
{
    private readonly IMemberProvider _memberProvider;

    public ParameterListBuilder(
        IMemberProvider memberProvider)
    {
        _memberProvider = memberProvider;
    }

    public Tuple<string, IEnumerable<Type>> Build(Type type)
    {
        var result = new StringBuilder();
        var newTypes = new List<Type>();
        // Non-nullable parameters come first. The stable sort keeps provider order within each
        // group, and placeholder numbers follow this sorted order.
        var orderedParameters = _memberProvider.GetParameterDescriptors(type)
            .OrderBy(a => a.IsNullable)
            .ToArray();
        for (var i = 0; i < orderedParameters.Length; i++)
        {
            var item = orderedParameters[i];
            var optional = item.IsNullable ? "?" : string.Empty;
            newTypes.Add(item.Type);
            var optionalValue = string.IsNullOrEmpty(item.Modifier) ? string.Empty : " ";
            var jdocValue = item.Decorators.Any() ? string.Join(" ", item.Decorators) + " " : string.Empty;
            // Doubled braces emit a literal placeholder. For example, decorator "@x", modifier
            // "public", name "id", nullable, index 0 gives "@x public id?: {0}".
            result.Append(string.Format("{0}{1}{2}{3}{4}: {{{5}}}", jdocValue, item.Modifier, optionalValue, item.Name, optional, i));
            if (i + 1 < orderedParameters.Length && orderedParameters.Length > 1)
                result.Append(", ");
        }
        return new Tuple<string, IEnumerable<Type>>(result.ToString(), newTypes);
    }
}
