using System;
using System.Collections.Generic;
using App.Codegen;
using App.OpenApi.Models;
using Builders;

namespace App.Files
{
    /// <summary>
    /// Names the generated types: the TypeScript type name of a schema name or reference, and a
    /// safe identifier for any text (ApiClientGeneration.ReferenceResolver).
    /// </summary>
    internal interface IReferenceResolver2
    {
        string GetTypeName(string schemaName);

        string GetSafeIdentifier(string identifier);
    }

    /// <summary>
    /// Builds the member list of a union schema (ApiClientGeneration.UnionTypeResolver).
    /// </summary>
    internal interface ISchemaMapper
    {
        void SetDefinition(Definition definition);

        void AppendUnionMembers(SchemaDefinition schema, List<string> types, Dictionary<string, object> objects);
    }

    /// <summary>
    /// Quotes property names that cannot stand as bare identifiers (ApiClientGeneration.IdentifierQuoter).
    /// </summary>
    internal interface IIdentifierEscaper
    {
        string EscapeIdentifier(string name);
    }

    /// <summary>
    /// The type expression of a union or alias schema, with the writer that binds its
    /// placeholders; null when the schema maps to nothing (ApiClientGeneration.UnionTypeMapper).
    /// </summary>
    internal interface ISchemaTypeMapper
    {
        string MapType(Definition definition, SchemaDefinition schema, out Action<IValueWriter> writeValue);
    }
}
