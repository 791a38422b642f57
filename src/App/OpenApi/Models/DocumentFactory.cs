using System.Collections.Generic;
using App.CodegenRules;
using App.Extensions;
using App.OpenApi.Filters;
using Builders;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Factory class for creating empty type definition documents
    /// </summary>
    internal static class DocumentFactory
    {
        /// <summary>
        /// Creates a new empty document
        /// </summary>
        /// <returns>The document as a type definition</returns>
        public static TypeDefinition CreateDocument()
        {
            // There are no items and no base path; the null base path is suppressed with the
            // null-forgiving operator. Anything that reads the base path of this document gets
            // null.
            return new ApiDocument(new List<ItemResolution>(), new List<CodeItem>(), null!);
        }

        /// <summary>
        /// Creates a new empty document
        /// </summary>
        /// <returns>The document instance</returns>
        internal static ApiDocument CreateDocumentInstance()
        {
            // Same empty construction as CreateDocument, but typed as the concrete ApiDocument for
            // internal callers.
            return new ApiDocument(new List<ItemResolution>(), new List<CodeItem>(), null!);
        }
    }
}
