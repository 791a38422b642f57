using System;
using Annotations;
using App.Bootstrap;

namespace App.Files
{
    /// <summary>
    /// The TypeScript naming convention: file names are kebab-case ("PetStoreApi" gives
    /// "pet-store-api"), property names keep the document's spelling, and a second type written
    /// to the same file gets an "_" plus its position as suffix.
    /// </summary>
    internal class TypeScriptNamingConvention : TextSink
    {
        private const string IndentUnit = "    ";

        public string Write(string text)
        {
            return KebabCaseHelper.ToKebabCase(text);
        }

        /// <summary>
        /// Property names are written as the document spells them, since they name the fields of
        /// the JSON that the API sends.
        /// </summary>
        public string WriteLine(string text)
        {
            return text;
        }

        public string Indent(string text)
        {
            return IndentUnit + text;
        }

        /// <summary>
        /// The key of a type's file: an alias set by the caller is kept as given, a generated name
        /// is used as the kebab-case form already built.
        /// </summary>
        public string Format(string text, Type type, bool flag)
        {
            return text;
        }

        public string GetText()
        {
            return "_";
        }
    }
}
