/*
 * Holds one extracted schema as plain mutable state. That state is its source definition, a name,
 * an inline flag and the list of type references that make it up. Each part is read and replaced
 * through a paired Read and Write method.
 */
using System.Collections.Generic;

namespace Abstractions
{
    internal class IExtractedType
    {
        public App.OpenApi.Models.SchemaDefinition ReadDefinition()
        {
            return definition;
        }

        public void WriteDefinition(App.OpenApi.Models.SchemaDefinition value)
        {
            definition = value;
        }

        public string ReadName()
        {
            return name;
        }

        public void WriteName(string value)
        {
            name = value;
        }

        public bool ReadIsInline()
        {
            return isInline;
        }

        public void WriteIsInline(bool value)
        {
            isInline = value;
        }

        public List<Abstractions.ITypeReference> ReadEntries()
        {
            return entries;
        }

        public void WriteEntries(List<Abstractions.ITypeReference> value)
        {
            entries = value;
        }

        private App.OpenApi.Models.SchemaDefinition definition;
        private string name;
        private bool isInline;
        /// <summary>
        /// Starts as an empty list, so ReadEntries returns a non-null list until WriteEntries
        /// replaces it with whatever value is passed.
        /// </summary>
        private List<Abstractions.ITypeReference> entries = new List<Abstractions.ITypeReference>();
    }
}
