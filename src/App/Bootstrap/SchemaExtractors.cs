/*
 * Declares two extractor contracts with identical signatures, each receiving a schema name and its
 * OpenApiSchema.
 */
#nullable enable
using Microsoft.OpenApi.Models;

namespace App.Bootstrap
{
    internal interface IFallbackTypeExtractor
    {
        void Extract(string name, OpenApiSchema schema);
    }

    internal interface IReferenceTypeExtractor
    {
        void Extract(string name, OpenApiSchema schema);
    }
}
