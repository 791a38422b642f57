using System;

namespace App.Extensions
{
    /// <summary>
    /// Builds a sample instance of a type: null where nullable allows it, else a value or object.
    /// </summary>
    internal interface IInstanceResolver
    {
        object Resolve(Type type, bool nullable);
    }
}
