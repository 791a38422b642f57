using App.OpenApi.Models;

namespace App.Codegen;

/// <summary>
/// Gives the TypeScript name of a union schema.
/// </summary>
internal interface IUnionNameResolver
{
    string GetUnionName(SchemaDefinition schema);
}
