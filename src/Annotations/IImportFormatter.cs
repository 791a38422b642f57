/*
 * Yields string sequences either from a list of Types or from a code string.
 */
using System;
using System.Collections.Generic;

namespace Annotations
{
    internal interface IImportFormatter
    {
        IEnumerable<string> GetImports(List<Type> types);

        IEnumerable<string> ExtractImports(string code);
    }
}
