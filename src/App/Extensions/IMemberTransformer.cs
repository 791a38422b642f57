/*
 * Rewrites type names in text; DefinitionWriter applies the custom-file form to parts before it
 * looks for exports.
 */
using System;

namespace App.Extensions
{
    internal interface IMemberTransformer
    {
        string ReplaceClassTypeName(string input, Type type);

        string ReplaceCustomFileTypeName(string input, CodeItem schema);
    }
}
