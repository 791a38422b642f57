/*
 * Maps a type name to the name the shared registry resolves it to. Primitive names and names the
 * registry lacks are returned unchanged.
 */
using System;
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Maps referenced type names to the names registered for them.
    /// </summary>
    internal class TypeNameResolver : ICanonicalPathUpdater
    {
        private readonly GenerationOptions _typeRegistry;

        public TypeNameResolver(GenerationOptions typeRegistry)
        {
            _typeRegistry = typeRegistry ?? throw new ArgumentNullException(nameof(typeRegistry));
        }

        public string ResolveReferencedTypeName(string typeName)
        {
            // Primitive types keep their names
            if (IsJavaScriptPrimitive(typeName))
            {
                // Primitives skip the registry lookup entirely, so "integer" returns "integer".
                return typeName;
            }

            try
            {
                return _typeRegistry.Resolve(typeName);
            }
            catch (KeyNotFoundException)
            {
                // A missing registry entry gives back the input as-is instead of an exception, so
                // unknown names pass through untouched.
                return typeName;
            }
        }

        private bool IsJavaScriptPrimitive(string typeName)
        {
            return typeName == "string" || typeName == "integer" || typeName == "number" ||
                   typeName == "boolean" || typeName == "object" || typeName == "null";
        }
    }
}
