using System;

namespace Annotations
{
    /// <summary>
    /// Gives the generated name of a type.
    /// </summary>
    internal interface ITypeNamer
    {
        string GetName(Type type);
    }
}
