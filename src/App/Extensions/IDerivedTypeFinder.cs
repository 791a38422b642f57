/*
 * For one type, gives its derived types and its member names as separate lists.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface IDerivedTypeFinder
    {
        List<Type> FindDerivedTypes(Type type);

        List<string> FindMemberNames(Type type);
    }
}
