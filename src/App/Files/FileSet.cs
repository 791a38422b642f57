/*
 * An item record whose base is built with the given name, string as its target type and a null
 * third argument. It also keeps its own text, read back through GetName, and a list of type
 * descriptors.
 */
using Annotations;
using Builders;
using System.Collections.Generic;

namespace App.Files
{
    internal class FileSet : ItemInfo
    {
        private string schemaText;
        private List<TypeDescriptor> customFile;

        public string GetName() =>
            schemaText;

        public void SetName(string name) =>
            schemaText = name;

        public List<TypeDescriptor> GetCustomFiles() =>
            customFile;

        public void SetCustomFiles(List<TypeDescriptor> customFiles) =>
            customFile = customFiles;

        public FileSet(string name, string schemaText, params TypeDescriptor[] customFiles) : base(
            name,
            typeof(string),
            null)
        {
            SetName(schemaText);
            // The params array is copied into a new list, and a null array gives an empty list
            // instead of null.
            SetCustomFiles(customFiles != null ? new List<TypeDescriptor>(customFiles) : new List<TypeDescriptor>());
        }


    }
}
