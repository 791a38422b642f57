/*
 * Gives a pair for a type: super call text, and a sequence of types.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface IConstructorBodyBuilder
    {
        Tuple<string, IEnumerable<Type>> BuildSuperCall(Type type);
    }
}
