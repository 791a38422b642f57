using System;
using System.Linq;
using Annotations;

namespace App.Files
{
    /// <summary>
    /// Gives the TypeScript file extension, composes the module path of a generated file and
    /// renders import statements.
    /// </summary>
    internal class ExtensionProvider : IExtensionProvider
    {
        private const string Extension = ".ts";

        /// <summary>
        /// An import with neither names nor specifiers only loads the module. A default import
        /// takes the first name; otherwise the names are listed in braces, after "type" for a
        /// type-only import.
        /// </summary>
        public string ResolveName(RenderRequest request)
        {
            var names = request.Imports != null && request.Imports.Any()
                ? request.Imports.Select(x => string.IsNullOrEmpty(x.Alias) ? x.Name : x.Name + " as " + x.Alias).ToList()
                : request.Lines.Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (!names.Any())
                return $"import '{request.Source}';";
            if (request.IsDefault)
                return $"import {names.First()} from '{request.Source}';";
            var typeOnly = request.IsTypeOnly ? "type " : string.Empty;
            return $"import {typeOnly}{{ {string.Join(", ", names)} }} from '{request.Source}';";
        }

        /// <summary>
        /// The module path of a file written to folder (for example "/types/") under name, seen
        /// from a file one folder below the destination: "../types/pet". The importing file's name
        /// does not change it.
        /// </summary>
        public string ResolveName(string first, string second, string third)
        {
            var folder = string.IsNullOrEmpty(second) ? "/" : second.Replace('\\', '/');
            if (!folder.StartsWith("/"))
                folder = "/" + folder;
            if (!folder.EndsWith("/"))
                folder += "/";
            return ".." + folder + third;
        }

        /// <summary>
        /// Every type is written to a .ts file.
        /// </summary>
        public string ResolveName(Type type)
        {
            return Extension;
        }

        /// <summary>
        /// The header line written above a file's code. TypeScript modules need none, so it is
        /// empty for every namespace and type name.
        /// </summary>
        public string ResolveName(string name)
        {
            return string.Empty;
        }
    }
}
