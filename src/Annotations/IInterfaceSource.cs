/*
 * Resolves a list of Types by a call, and also exposes a list as a property.
 */
using System;
using System.Collections.Generic;

namespace Annotations
{
    internal interface IInterfaceSource
    {
        List<Type> ResolveTypes();

        List<Type> ResolvedTypes { get; }
    }
}
