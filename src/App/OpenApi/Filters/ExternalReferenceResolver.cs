using System.IO;
using App.Bootstrap;
using App.OpenApi.Models;

namespace App.OpenApi.Filters
{
    /// <summary>
    /// Handles detection and basic resolution of external file references
    /// </summary>
    internal class ExternalReferenceResolver : IExternalReferenceResolver
    {
        /// <summary>
        /// Check if a reference is an external file reference
        /// </summary>
        public bool IsExternalReference(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return false;

            // External file references contain a file path BEFORE the '#' character
            // Format: "filename.yaml#path" or "filename.json#path"
            // NOT external: "#/components/schemas/MyType" (starts with #)
            // External: "pagination.yaml#/components/schemas/PaginationParams"
            //           "data.json#/definitions/User"

            // Exclude internal references that start with #
            if (reference.StartsWith("#/"))
            {
                return false;
            }

            // External references must have a file extension and a # for the path
            return reference.Contains(".json#") ||
                   reference.Contains(".yaml#") ||
                   reference.Contains(".yml#");
        }

        /// <summary>
        /// Resolve an external file reference to a placeholder FreeForm type
        /// </summary>
        public SchemaDefinition CreateExternalTypePlaceholder(string reference)
        {
            // Create a FreeForm placeholder for external references
            // The typeName is extracted from the path for better code generation
            var typeName = ExtractExternalTypeName(reference);

            var freeFormType = new SchemaDefinition
            {
                Name = typeName,
                StableId = reference,
                Kind = SchemaKind.FreeForm,
                Annotation = new Annotation
                {
                    Kind = AnnotationKind.FreeForm,
                    Description = $"External type from '{reference}' (file not available)",
                    AllowsAny = true,
                    IsUnreferenced = false
                },
                FacetKind = FacetKind.Generated,
                IsExpanded = true
            };

            return freeFormType;
        }

        /// <summary>
        /// Extract a meaningful type name from an external reference
        /// </summary>
        private string ExtractExternalTypeName(string reference)
        {
            // Format: "filename.yaml#/components/schemas/TypeName"
            // Extract: "TypeName"

            var hashIndex = reference.IndexOf('#');
            // The last non-empty segment after '#' is used. Example: "data.json#/definitions/User"
            // gives "User". A trailing '#' with nothing after it falls through to the file name.
            if (hashIndex >= 0 && hashIndex < reference.Length - 1)
            {
                var pathAfterHash = reference.Substring(hashIndex + 1);
                // Get the last segment after splitting by '/'
                var segments = pathAfterHash.Split('/');
                for (int i = segments.Length - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(segments[i]))
                    {
                        return segments[i];
                    }
                }
            }

            // Fallback: use filename without extension
            var filename = Path.GetFileNameWithoutExtension(reference);
            // Example: "pagination.yaml" gives "paginationExternalType".
            return !string.IsNullOrEmpty(filename)
                ? filename + "ExternalType"
                : "UnknownExternalType";
        }
    }
}
