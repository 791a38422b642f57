using System.Collections.Generic;
using App.Bootstrap;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Holds the union types handed over from discovery so they can be looked up by key; it does
    /// not discover unions itself.
    /// </summary>
    internal class UnionTypeRegistry : IReferenceResolver
    {
        private TypeDescriptor _defaultType;
        private readonly Dictionary<string, (string, TypeDescriptor)> _unionTypes = new Dictionary<string, (string, TypeDescriptor)>();

        public IReadOnlyDictionary<string, (string, TypeDescriptor)> UnionTypes => _unionTypes;

        public TypeDescriptor GetDefaultType() => _defaultType;

        public TypeDescriptor ResolveType(
            Definition definition,
            List<SchemaDefinition> anyOf,
            IDictionary<string, ITypeReference> typeReferences,
            IDictionary<string, (string, TypeDescriptor)> dictionaryTypes,
            AngularOptions angularOptions = null)
        {
            // Every call returns the default type set by PopulateDictionaryTypes, whatever
            // arguments are passed, and null before that method has run.
            return _defaultType;
        }

        /// <summary>
        /// Populate dictionary types from TypeDiscoveryProcessor output
        /// </summary>
        /// <param name="dictionaryTypes">Dictionary types from TypeDiscoveryProcessor</param>
        /// <param name="typeReference">Type returned by default</param>
        public void PopulateDictionaryTypes(IReadOnlyDictionary<string, (string, TypeDescriptor)> dictionaryTypes, TypeDescriptor typeReference)
        {
            _defaultType = typeReference;
            // Clearing first makes each call replace the registry rather than merge into it, so
            // keys missing from the new input no longer resolve.
            _unionTypes.Clear();
            foreach (var entry in dictionaryTypes)
            {
                // The indexer overwrites any existing entry, so a repeated key keeps the last
                // value without throwing.
                _unionTypes[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// Check if union with the specified key already exists
        /// </summary>
        /// <param name="unionKey">Key to search for</param>
        /// <returns>True if union exists, false otherwise</returns>
        public bool Contains(string unionKey)
        {
            return _unionTypes.ContainsKey(unionKey);
        }

        /// <summary>
        /// Try to get a union by its key
        /// </summary>
        /// <param name="unionKey">Key to search for</param>
        /// <param name="typeInfo">Union entry if found</param>
        /// <returns>True if union found, false otherwise</returns>
        public bool TryGetUnion(string unionKey, out (string, TypeDescriptor) typeInfo)
        {
            return _unionTypes.TryGetValue(unionKey, out typeInfo);
        }
    }
}
