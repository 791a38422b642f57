/*
 * Implements ITypeWriter with a method that accepts a map of names to file name and descriptor
 * pairs and does no work with it.
 */
using System.Collections.Generic;
using Abstractions;
using Builders;
#nullable enable
namespace ApiClientGeneration
{
    class DictionaryTypesWriter : ITypeWriter
    {
        public void WriteDictionaryTypes(IReadOnlyDictionary<string, (string FileName, TypeDescriptor FileEntity)> dictionaryTypes)
        {
        }
    }
}
