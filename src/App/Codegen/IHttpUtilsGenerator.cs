using App.Bootstrap;
using App.OpenApi.Filters;
using Builders;

namespace App.Codegen;

/// <summary>
/// Adds the "http-utils" file to the document, with the helpers that the requirements ask for.
/// </summary>
internal interface IHttpUtilsGenerator
{
    TypeDescriptor? CreateHttpUtils(TypeDefinition definition, ApiSettings options, TypeDescriptor apiConfigFile, OutputFlags requirements);
}
