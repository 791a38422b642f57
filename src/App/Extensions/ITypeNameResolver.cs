/*
 * Builds a path string for the type it is given.
 */
using System;

namespace App.Extensions
{
    internal interface ITypeNameResolver
    {
        string BuildPath(Type type);
    }
}
