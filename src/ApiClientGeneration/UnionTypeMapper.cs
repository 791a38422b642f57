using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Type expressions for the union and alias schemas that the operation registry writes. A
    /// union's members come from the schema mapper as names or "$refN" placeholders and are joined
    /// into one inline union; the writer binds every placeholder to its type. A schema with no
    /// members is resolved by the path parser (references to named types, arrays, primitives).
    /// </summary>
    internal class UnionTypeMapper : ISchemaTypeMapper
    {
        private readonly ISchemaMapper schemaMapper;
        private readonly IEmitOptionsProvider optionsProvider;
        private readonly IPathParser pathParser;

        public UnionTypeMapper(ISchemaMapper schemaMapper, IEmitOptionsProvider optionsProvider, IPathParser pathParser)
        {
            this.schemaMapper = schemaMapper;
            this.optionsProvider = optionsProvider;
            this.pathParser = pathParser;
        }

        public string MapType(Definition definition, SchemaDefinition schema, out Action<IValueWriter> writeValue)
        {
            var types = new List<string>();
            var objects = new Dictionary<string, object>();
            schemaMapper.SetDefinition(definition);
            schemaMapper.AppendUnionMembers(schema, types, objects);
            if (!types.Any())
            {
                return pathParser.ResolveDataTypeName(definition, schema, out writeValue);
            }

            writeValue = writer =>
            {
                foreach (var entry in objects)
                {
                    if (entry.Value is Builders.ITypeReference reference)
                    {
                        writer.AddPlaceholder(entry.Key, reference);
                    }
                    else if (entry.Value is Type type)
                    {
                        writer.AddPlaceholder(entry.Key, type);
                    }
                }
            };
            return optionsProvider.BuildInlineUnion(types);
        }
    }
}
