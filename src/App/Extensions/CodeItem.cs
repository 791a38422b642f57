#nullable enable
using System.Collections.Generic;
using Annotations;
using Builders;

namespace App.Extensions
{
    /// <summary>
    /// A custom file of a document: its name, location, scope, dependencies, the custom files it
    /// imports and its parts (the items written into it, in order).
    /// </summary>
    internal partial class CodeItem
    {
        private readonly List<ItemResolution> types;
        private string? name;
        private string? basePath;
        private string? path;
        private string? fileName;
        private DefaultValue? contentType;
        private readonly List<PageTags> dependencies = new List<PageTags>();
        private readonly List<CodeItem> customFiles = new List<CodeItem>();

        public CodeItem(List<ItemResolution> types)
        {
            this.types = types;
        }

        /// <summary>The parts of the file, in the order they were added.</summary>
        public readonly List<ItemSetBase> Items = new List<ItemSetBase>();

        /// <summary>The entries of the document the file belongs to.</summary>
        public List<ItemResolution> GetTypes() => types;

        public string? GetName() => name;

        public void SetName(string? value) => name = value;

        public string? GetBasePath() => basePath;

        public void SetBasePath(string? value) => basePath = value;

        /// <summary>The folder of the file; the base path when none was set.</summary>
        public string? GetPath() => path ?? basePath;

        public void SetPath(string? value) => path = value;

        public string? GetFileName() => fileName ?? GetDefaultFileName();

        public void SetFileName(string? value) => fileName = value;

        public string? GetDefaultFileName() => name;

        public DefaultValue? GetContentType() => contentType;

        public void SetContentType(DefaultValue? value) => contentType = value;

        public string? GetNamespace() => GetPath();

        public List<PageTags> GetDependencies() => dependencies;

        public List<CodeItem> GetCustomFiles() => customFiles;

        /// <summary>A custom file is named by its user; only a named one can stand in a template.</summary>
        public bool IsCustom() => !string.IsNullOrEmpty(name);

        public string? GetCustomReferenceTypeName() => name;
    }
}
