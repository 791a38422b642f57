#nullable enable
using Microsoft.OpenApi.Models;

namespace App.Bootstrap
{
    /// <summary>
    /// Handles schemas that have no fitting type.
    /// </summary>
    internal interface IFallbackTypeExtractor
    {
        void WriteSchema(string name, OpenApiSchema schema);
    }

    /// <summary>
    /// Handles schemas that point to other schemas.
    /// </summary>
    internal interface IReferenceTypeExtractor
    {
        void ReadSchema(string name, OpenApiSchema schema);
    }
}
