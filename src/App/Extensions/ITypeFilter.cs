/*
 * Reports whether a type is excluded; true means it is excluded.
 */
using System;

namespace App.Extensions
{
    internal interface ITypeFilter
    {
        bool IsExcluded(Type type);
    }
}
