/*
 * Each With method takes a function from a type to a value and returns a GeneratedTemplate, so
 * calls can be chained.
 */
using System;
using System.Collections.Generic;
using Annotations;

namespace App.Extensions
{
    /// <summary>
    /// Sets the selectors of one dynamic template rule; each call replaces one selector.
    /// </summary>
    internal interface GeneratedTemplate
    {
        /// <summary>
        /// The four WithColumnProvider and two WithAliasProvider overloads differ only in the
        /// function's return type; the compiler picks one from what the lambda returns.
        /// </summary>
        GeneratedTemplate WithColumnProvider(Func<Type, IEnumerable<string>> addingLines);

        GeneratedTemplate WithAliasProvider(Func<Type, IEnumerable<string>> addingLines);

        GeneratedTemplate WithColumnProvider(Func<Type, IEnumerable<ItemSetBase>> transformers);

        GeneratedTemplate WithColumnProvider(Func<Type, string> typeTranslator);

        GeneratedTemplate WithAliasProvider(Func<Type, string> propertyTranslator);

        GeneratedTemplate WithTitleFormatter(Func<Type, string> methodTranslator);

        GeneratedTemplate WithSchemaFormatter(Func<Type, string> pathTranslator);

        GeneratedTemplate WithColumnProvider(Func<Type, DefaultValue> pathTranslator);
    }
}
