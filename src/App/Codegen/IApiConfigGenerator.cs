using App.OpenApi.Filters;
using Builders;

namespace App.Codegen;

/// <summary>
/// Adds the "api-config" file to the document.
/// </summary>
internal interface IApiConfigGenerator
{
    TypeDescriptor? CreateApiConfig(TypeDefinition definition, ApiSettings options);
}
