/*
 * Decides inclusion at two levels: per type, and per property of a type.
 */
using System;
using System.Reflection;

namespace App.Extensions
{
    internal interface IPropertyFilter
    {
        bool IsPropertyIncluded(Type type, PropertyInfo property);

        bool IsTypeIncluded(Type type);
    }
}
