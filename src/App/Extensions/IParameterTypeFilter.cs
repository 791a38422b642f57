/*
 * Takes a list of types and returns a filtered list of types.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface IParameterTypeFilter
    {
        List<Type> FilterTypes(List<Type> defaultTemplates);
    }
}
