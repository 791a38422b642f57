using System.Collections.Generic;

namespace Annotations;

/// <summary>
/// Resolves an input name to its bindings and gives a normalized form; GetIdentifier names the
/// resolver.
/// </summary>
internal interface INameResolver
{
    string GetIdentifier();

    List<NameBinding> ResolveNames(string name);

    string NormalizeName(string name);
}
