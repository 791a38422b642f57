using System;
using System.Collections.Generic;
using App.Codegen;
using App.OpenApi.Models;
using Builders;

namespace Abstractions
{
    /// <summary>
    /// Maps schemas to their script type information (App.Codegen.SchemaTypeMapper).
    /// </summary>
    internal interface SymbolResolver
    {
        IScriptWriter ResolveReference(ResponseEntry parameter);

        IScriptWriter ResolveType(SchemaDefinition schema);

        IScriptWriter GetOrCreateType(SchemaDefinition schema);

        void ResolveAll(List<SchemaDefinition> schemas);

        Type GetPrimitiveType(SchemaDefinition schema);
    }

    /// <summary>
    /// Word, type and tag casing (ApiClientGeneration.CaseConverter).
    /// </summary>
    internal interface ICaseConverter
    {
        string CapitalizeWord(string input);

        string ToTypeName(string name);

        string ToPascalName(string tag);
    }

    /// <summary>
    /// Built-in TypeScript type names (OpenApiReact.TypeScriptTypeMapper).
    /// </summary>
    internal interface ITypeScriptTypeMapper
    {
        bool IsBuiltInTypeName(string name);

        string GetTypeAlias(string name);
    }

    /// <summary>
    /// Resolves a schema to a type name or a placeholder expression (ApiClientGeneration.PathParser).
    /// </summary>
    internal interface IPathParser
    {
        string ResolveDataTypeName(Definition builder, SchemaDefinition type, out Action<IValueWriter> templateConfig);
    }

    /// <summary>
    /// Maps dictionary-shaped bodies to container types (ApiClientGeneration.RequestBodyParser).
    /// </summary>
    internal interface IRequestBodyParser
    {
        ResponseModel Map(SchemaDefinition schema, ResponseResult response);
    }

    /// <summary>
    /// Turns a paged collection response into an object type (ApiClientGeneration.ResponseParser).
    /// </summary>
    internal interface IResponseParser
    {
        ResponseModel Convert(ResponseResult schema);
    }

    /// <summary>
    /// Builds a union response model (ApiClientGeneration.ComponentParser).
    /// </summary>
    internal interface IComponentParser
    {
        ResponseModel BuildUnion(ResponseResult schema, HashSet<TypeDescriptor> exclude, HashSet<string> resolvedNames, HashSet<string> namesToSkip);
    }

    /// <summary>
    /// Where a parameter travels.
    /// </summary>
    internal enum ParameterLocation
    {
        Path,
        Query,
        Header,
        Cookie,
        Body
    }
}
