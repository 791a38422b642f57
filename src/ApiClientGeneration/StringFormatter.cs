using System;
using Abstractions;
using App.Files;
using App.OpenApi.Models;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace ApiClientGeneration
{
    /// <summary>
    /// Type mapping for schema definitions and type strings.
    /// </summary>
    internal class StringFormatter : TypeMapper
    {
        /// <summary>
        /// Naming helper supplied at construction.
        /// </summary>
        private readonly IReferenceResolver2 namingHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringFormatter"/> class.
        /// </summary>
        /// <param name="namingHelper">Naming helper.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="namingHelper"/> is null.</exception>
        public StringFormatter(IReferenceResolver2 namingHelper)
        {
            this.namingHelper = namingHelper ?? throw new ArgumentNullException(nameof(namingHelper));
        }

        /// <summary>
        /// Tries to map a schema definition to a CLR type.
        /// </summary>
        /// <param name="schema">Schema definition.</param>
        /// <returns>CLR type or <c>null</c> if not supported.</returns>
        public Type ConvertSchemaType(SchemaDefinition schema)
        {
            // Returns null unless the schema is non-null, GetKind() reports SchemaKind.Primitive
            // and GetFormat() yields a value. The switch arms below call GetFormat() again and
            // rely on this check.
            if (schema == null || schema.GetKind() != SchemaKind.Primitive || schema.GetFormat() == null)
                return null;

            // SourceName is matched case-insensitively. A null SourceName reaches the default arm
            // and the method returns null.
            switch (schema.SourceName?.ToLowerInvariant())
            {
                case "date":
                    return typeof(DateTime);
                case "string":
                    // Formats are matched here with their case unchanged, so "Date-Time" maps to
                    // string. Any other format, including null, also maps to string.
                    return (schema.GetFormat().GetName()) switch
                    {
                        "date"      => typeof(DateTime),
                        "date-time" => typeof(DateTime),
                        "byte"      => typeof(string),
                        "binary"    => typeof(string),
                        _           => typeof(string),
                    };
                case "number":
                    // Only "float" narrows the result; an unknown or missing format gives double.
                    return (schema.GetFormat().GetName()) switch
                    {
                        "float"  => typeof(float),
                        "double" => typeof(double),
                        _        => typeof(double),
                    };
                case "integer":
                    // Only "int64" widens the result to long; any other format, including a
                    // missing one, gives int.
                    return (schema.GetFormat().GetName()) switch
                    {
                        "int32"  => typeof(int),
                        "int64"  => typeof(long),
                        _        => typeof(int),
                    };
                case "boolean":
                    return typeof(bool);
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Tries to map a type string to a CLR type.
        /// </summary>
        /// <param name="schemaType">Type string (e.g., "string", "integer").</param>
        /// <param name="schemaFormat">Optional format string (e.g., "date-time").</param>
        /// <returns>CLR type or <c>null</c> if not supported.</returns>
        public Type ConvertTypeName(string schemaType, string schemaFormat)
        {
            if (string.IsNullOrEmpty(schemaType))
                return null;

            switch (schemaType.ToLowerInvariant())
            {
                // A string type with a format goes to the inner switch. A string type with no
                // format falls through to the plain "string" case below.
                case "string" when !string.IsNullOrEmpty(schemaFormat):
                    // The format is lowercased first, so "Date-Time" and "DATETIME" both map to
                    // DateTime. "datetime" is accepted along with "date-time".
                    switch (schemaFormat.ToLowerInvariant())
                    {
                        case "date":
                        case "date-time":
                        case "datetime":
                            return typeof(global::System.DateTime);
                        case "byte":
                        case "binary":
                            return typeof(string);
                        default:
                            return typeof(string);
                    }

                case "string":
                    return typeof(string);
                case "number":
                    return typeof(double);
                case "integer":
                    return typeof(int);
                case "boolean":
                    return typeof(bool);
                case "object":
                    return typeof(object);
                case "any":
                    return typeof(object);
                case "unknown":
                    return typeof(object);
                case "void":
                    return typeof(void);
                case "date":
                    return typeof(global::System.DateTime);
                case "datetime":
                    return typeof(global::System.DateTime);
                // Unrecognised type names return null rather than object, so callers can tell an
                // unsupported type from "any" or "object".
                default:
                    return null;
            }
        }
    }
}
