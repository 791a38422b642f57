using System;
using System.Collections.Generic;

namespace Annotations;

/// <summary>
/// Resolves the names that a set of types, or a single input name, bind to.
/// </summary>
internal interface INameResolver
{
    List<string> ResolveNames(IEnumerable<Type> types);

    List<string> ResolveNames(string name);
}
