using App.OpenApi.Models;
using Builders;

namespace App.Codegen;

/// <summary>
/// Declares the type body of a schema in a definition and returns it as an extension result.
/// </summary>
internal interface IReferenceTypeBuilder
{
    ExtensionResult BuildTypeReference(Definition definition, SchemaDefinition extractedType);
}
