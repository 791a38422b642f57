/*
 * Treats two Type values as equal when TypeExtensions.IsEquivalentTo says so. Hashing uses each
 * Type's own GetHashCode, so a null obj throws NullReferenceException.
 */
using App.Extensions;
using System;
using System.Collections.Generic;

namespace Annotations
{
    internal class TypeEqualityComparer : IEqualityComparer<Type>
    {
        public bool Equals(Type x, Type y)
        {
            return TypeExtensions.IsEquivalentTo(x, y);
        }

        public int GetHashCode(Type obj)
        {
            return obj.GetHashCode();
        }
    }
}
