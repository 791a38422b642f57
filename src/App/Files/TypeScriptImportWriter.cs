using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
    /// <summary>
    /// Gives the import lines of a TypeScript file: one per distinct line that the type formatter
    /// renders for the referenced types. Types that map straight to a TypeScript type (string,
    /// number, boolean, Date, any) need no import.
    /// </summary>
    internal class TypeScriptImportWriter : IImportFormatter
    {
        private readonly ITypeFormatter typeFormatter;
        private readonly IKnownTypeRules knownTypeRules;

        public TypeScriptImportWriter(ITypeFormatter typeFormatter, IKnownTypeRules knownTypeRules)
        {
            this.typeFormatter = typeFormatter;
            this.knownTypeRules = knownTypeRules;
        }

        public IEnumerable<string> GetImports(List<Type> types)
        {
            var imported = types.Where(type => !knownTypeRules.IsKnownType(type)).ToList();
            if (!imported.Any())
                return Enumerable.Empty<string>();
            var rendered = typeFormatter.Format(imported, string.Empty) ?? string.Empty;
            return rendered.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Where(x => x.Length > 0)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Code already written keeps its own import lines in place, so none are lifted out of it
        /// into the file header.
        /// </summary>
        public IEnumerable<string> ExtractImports(string code)
        {
            return Enumerable.Empty<string>();
        }
    }
}
