/*
 * Maps a Type to a string name through one method.
 */
using System;

namespace Annotations
{
    internal interface ITypeNameResolver
    {
        string GetTypeName(Type type);
    }
}
