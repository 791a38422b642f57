using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.OpenApi.Models;
using Microsoft.OpenApi.Readers;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    internal class OperationRegistry : IOperationRegistry
    {
        private readonly Dictionary<string, Operation> _operations = new Dictionary<string, Operation>();

        public void Register(string operationId, Operation operation)
        {
            if (string.IsNullOrEmpty(operationId))
                throw new ArgumentException("OperationId cannot be null or empty", nameof(operationId));
            if (operation == null)
                throw new ArgumentNullException(nameof(operation));

            // Registering an id that already exists replaces the earlier operation instead of
            // throwing.
            _operations[operationId] = operation;
        }

        public Operation Find(string operationId)
        {
            if (string.IsNullOrEmpty(operationId))
                throw new ArgumentException("OperationId cannot be null or empty", nameof(operationId));

            if (!_operations.TryGetValue(operationId, out var operation))
                throw new KeyNotFoundException($"Operation '{operationId}' not found in registry.");

            return operation;
        }

        public List<Operation> GetAll()
        {
            // Returns a new list, so callers can change it without touching the registry; order
            // follows the dictionary.
            return _operations.Values.ToList();
        }

    }

    internal class SchemaTypeRegistry : GenerationOptions
    {
        private readonly Dictionary<string, SchemaDefinition> _types = new Dictionary<string, SchemaDefinition>();
        private readonly Dictionary<OpenApiSchema, SchemaDefinition> _schemaToType = new Dictionary<OpenApiSchema, SchemaDefinition>(new SchemaEqualityComparer());
        private readonly Dictionary<string, string> _pathRedirects = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _simplePathLookup = new Dictionary<string, string>();

        public SchemaTypeRegistry()
        {
        }

        public void Add(string path, SchemaDefinition type)
        {
            AddWithSource(path, type, null);
        }

        // Overload to allow registering multiple schemas that map to the same type (e.g., inline vs referenced)
        public void AddWithSource(string path, SchemaDefinition type, OpenApiSchema schema)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Path cannot be null or empty", nameof(path));
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(type.FullReference))
                throw new ArgumentException($"Type must have FullReference set. Type with path '{path}' has empty FullReference.", nameof(type));

            // A schema seen before, under an equal schema per SchemaEqualityComparer, keeps its
            // first type: the new type is not stored in _types; its FullReference is redirected
            // to the existing one and its simple name is still recorded.
            if (schema != null && _schemaToType.TryGetValue(schema, out var existing))
            {
                // Schema already registered under another type - redirect this type's reference to it
                if (type.FullReference != existing.FullReference)
                {
                    _pathRedirects[type.FullReference] = existing.FullReference;
                }
                if (!string.IsNullOrEmpty(type.FullReferenceOriginal) &&
                    !type.FullReferenceOriginal.StartsWith("#/") &&
                    !type.FullReferenceOriginal.Contains("/") &&
                    type.FullReferenceOriginal != type.FullReference)
                {
                    _simplePathLookup[type.FullReferenceOriginal] = type.FullReference;
                }
                return;
            }

            // Registering the same FullReference again replaces the stored type.
            _types[type.FullReference] = type;

            // Register reverse lookup for simple paths (without slashes)
            if (!string.IsNullOrEmpty(type.FullReferenceOriginal) &&
                !type.FullReferenceOriginal.StartsWith("#/") &&
                !type.FullReferenceOriginal.Contains("/") &&
                type.FullReferenceOriginal != type.FullReference)
            {
                _simplePathLookup[type.FullReferenceOriginal] = type.FullReference;
            }

            // If a schema is provided, map it to this type
            if (schema != null)
            {
                // When several schemas compare equal, only the first one registered is stored as a
                // key here, so ToSchema returns that one.
                _schemaToType[schema] = type;
            }
        }

        /// <summary>
        /// Throws rather than returning null, so callers must have registered the schema
        /// beforehand.
        /// </summary>
        public SchemaDefinition GetBySchema(OpenApiSchema schema)
        {
            if (schema == null)
                throw new ArgumentNullException(nameof(schema));

            if (_schemaToType.TryGetValue(schema, out var type))
            {
                return type;
            }
            throw new KeyNotFoundException($"Type for schema not found in registry. Schema type: '{schema.Type}', " +
                $"Has properties: {schema.Properties?.Count > 0}, " +
                $"Has oneOf: {schema.OneOf?.Count > 0}, " +
                $"Has reference: {schema.Reference != null}. " +
                $"This indicates the schema was not registered during the discovery phase.");
        }

        public SchemaDefinition Get(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Path cannot be null or empty", nameof(path));

            // First check if this is a simple path that needs to be resolved through the lookup
            if (_simplePathLookup.TryGetValue(path, out var resolvedPath))
            {
                // The simple-name lookup runs before redirects, so a simple name resolves to its
                // full reference and then follows that reference's redirect chain.
                path = resolvedPath;
            }

            // Resolve any redirects before looking up the canonical path
            var canonicalPath = Resolve(path);

            if (!_types.TryGetValue(canonicalPath, out var type))
            {
                // Type not found - fail fast in discovery phase rather than creating placeholder
                throw new KeyNotFoundException(
                    $"Type '{path}' (canonical: '{canonicalPath}') not found in registry. " +
                    $"This indicates a Phase 1 discovery bug - the type should have been registered during extraction.");
            }

            return type;
        }

        public string Resolve(string path)
        {
            var currentPath = path;
            // Each path is added before following its redirect, so meeting one again means the
            // chain loops; a chain with no loop ends at the first path that has no redirect entry.
            var visited = new HashSet<string>();

            while (_pathRedirects.TryGetValue(currentPath, out var redirectTarget))
            {
                // Detect circular redirects
                if (visited.Contains(currentPath))
                {
                    throw new InvalidOperationException($"Circular redirect detected for path '{path}'");
                }

                visited.Add(currentPath);
                currentPath = redirectTarget;
            }

            return currentPath;
        }

        public Dictionary<string, SchemaDefinition> Entries()
        {
            // Returns a copy so callers cannot add or remove registry entries; the
            // SchemaDefinition objects themselves are shared.
            return new Dictionary<string, SchemaDefinition>(_types);
        }

        /// <summary>
        /// Get all types as Dictionary with object values for compiler compatibility
        /// </summary>
        public Dictionary<string, object> Snapshot()
        {
            var result = new Dictionary<string, object>();
            foreach (var kvp in _types)
            {
                result[kvp.Key] = kvp.Value;
            }
            return result;
        }

        /// <summary>
        /// Try to get the OpenApiSchema for a given type
        /// </summary>
        public OpenApiSchema ToSchema(string path)
        {
            // Any exception from Get, including a circular redirect or an empty path, comes
            // back as null here.
            try
            {
                var type = Get(path);
                // Find the schema key for this type
                foreach (var kvp in _schemaToType)
                {
                    // Matches by reference equality, so only the exact instance returned by
                    // Get counts, and the first match in enumeration order wins.
                    if (kvp.Value == type)
                    {
                        return kvp.Key;
                    }
                }
            }
            catch
            {
                // If type not found, return null (schema not available)
            }
            return null;
        }
    }
}
