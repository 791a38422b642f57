using System;
using Builders;

namespace App.Extensions
{
    /// <summary>
    /// Gives the configured resolution of a type, or null when none applies.
    /// </summary>
    internal interface ITypeDescriptorProvider
    {
        ItemResolution? ResolveNode(Type type);
    }
}
