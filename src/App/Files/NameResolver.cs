using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;

namespace App.Files
{
    /// <summary>
    /// Resolves TypeScript names: each type binds to its name without the generic arity suffix,
    /// and a dotted name binds to one identifier per segment. Every name is made a valid
    /// identifier: symbols and hyphens become "_", and a leading digit gets "_" before it.
    /// </summary>
    internal class NameResolver : INameResolver
    {
        public List<string> ResolveNames(IEnumerable<Type> types)
        {
            return types.Select(type => Normalize(type.Name.Split('`')[0])).Distinct().ToList();
        }

        public List<string> ResolveNames(string name)
        {
            return (name ?? string.Empty)
                .Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Normalize)
                .ToList();
        }

        private static string Normalize(string name)
        {
            return Sanitizer.PrefixDigitStart(Sanitizer.ReplaceSymbols(Sanitizer.TrimAtSign(name)).Replace("-", "_"));
        }
    }
}
