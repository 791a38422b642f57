using System;
using System.Linq;
using Abstractions;
using Microsoft.OpenApi.Models;

namespace ApiClientGeneration
{
    /// <summary>
    /// Type resolution for type names against primitive names and registered types.
    /// </summary>
    internal class NameNormalizer : NameResolver
    {
        /// <summary>
        /// Service registration data containing the known type names.
        /// </summary>
        private readonly ContextStore registrationData;
        
        /// <summary>
        /// Framework type provider for standard type resolution.
        /// </summary>
        private readonly ITypeScriptTypeMapper frameworkTypeProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="NameNormalizer"/> class.
        /// </summary>
        /// <param name="registrationData">Service registration data containing the known type names.</param>
        /// <param name="frameworkTypeProvider">Framework type provider for standard types.</param>
        /// <exception cref="ArgumentNullException">Thrown when any parameter is null.</exception>
        public NameNormalizer(ContextStore registrationData, ITypeScriptTypeMapper frameworkTypeProvider)
        {
            this.registrationData = registrationData ?? throw new ArgumentNullException(nameof(registrationData));
            this.frameworkTypeProvider = frameworkTypeProvider ?? throw new ArgumentNullException(nameof(frameworkTypeProvider));
        }

        /// <summary>
        /// Resolves a type name to a CLR type, or to the name itself when it is a known type.
        /// </summary>
        /// <param name="typeName">The type name to resolve.</param>
        /// <returns>Resolved CLR type, the type name if it is known, or the object type otherwise.</returns>
        public object ResolveType(string typeName)
        {
            // Every path returns a non-null value, and empty input falls back to object.
            if (string.IsNullOrEmpty(typeName))
                return typeof(object);

            // Primitive names are checked first and case-insensitively, so a registered type named
            // "Date" still resolves to DateTime.
            var primitiveType = ResolvePrimitiveType(typeName);
            if (primitiveType != null)
                return primitiveType;

            // A string result means the name itself is used as the type reference. A Type result
            // means a mapped CLR type.
            if (frameworkTypeProvider.IsBuiltInTypeName(typeName))
                return typeName;

            if (IsKnownType(typeName))
                return typeName;

            return typeof(object);
        }

        /// <summary>
        /// Maps primitive type names to CLR types.
        /// </summary>
        /// <param name="typeName">The type name to map.</param>
        /// <returns>CLR type or null if not found.</returns>
        public Type ResolvePrimitiveType(string typeName)
        {
            // A null name reaches the default arm and gives null.
            switch (typeName?.ToLowerInvariant())
            {
                case "string": return typeof(string);
                case "number": return typeof(double);
                case "integer": return typeof(int);
                case "boolean": return typeof(bool);
                case "bool": return typeof(bool);
                case "float": return typeof(float);
                case "double": return typeof(double);
                case "long": return typeof(long);
                case "int32": return typeof(int);
                case "int64": return typeof(long);
                case "date": return typeof(DateTime);
                case "datetime": return typeof(DateTime);
                case "date-time": return typeof(DateTime);
                case "guid": return typeof(Guid);
                case "uuid": return typeof(Guid);
                case "decimal": return typeof(decimal);
                // "byte" maps to a single byte, while "binary" maps to byte[].
                case "byte": return typeof(byte);
                case "binary": return typeof(byte[]);
                case "any": return typeof(object);
                case "object": return typeof(object);
                default: return null;
            }
        }

        /// <summary>
        /// Checks whether a type name is known to the registration data.
        /// </summary>
        /// <param name="typeName">The type name to check.</param>
        /// <returns>True if the type name is known, false otherwise.</returns>
        public bool IsKnownType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return false;
            // The sets are checked in order, and the first match returns true.
            if (registrationData.seenNames.Contains(typeName))
                return true;
            if (registrationData.seenTypeNames.Contains(typeName))
                return true;
            if (registrationData.seenKeys.Contains(typeName))
                return true;
            // Scans every typeByName entry and converts the last '/' segment of each key before
            // comparing it. For example, the key "a/b/order_item" matches "OrderItem".
            if (registrationData.typeByName.Any(entry => 
            { 
                var segments = entry.Key.Split(new[] { '/' }); 
                if (segments.Length == 0) 
                    return false; 
                return ToPascalCase(segments[segments.Length - 1]) == typeName; 
            }))
                return true;
            return false;
        }

        /// <summary>
        /// Converts a name separated by underscores, hyphens or dots to PascalCase.
        /// </summary>
        /// <param name="name">The name to convert.</param>
        /// <returns>The PascalCase name.</returns>
        public string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Empty parts from leading or doubled separators are dropped, so part[0] always
            // exists. A name made only of separators gives "".
            var parts = name.Split(new[] { '_', '-', '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first letter of each part is uppercased, and the rest keep their case. For
            // example, "user-ID.v2" becomes "UserIDV2".
            return string.Join("", parts.Select(part => char.ToUpperInvariant(part[0]) + (part.Length > 1 ? part.Substring(1) : "")));
        }
    }
}
