/*
 * Registers enumeration schemas as SchemaDefinitions whose Tags hold the allowed values as text
 * and whose range records the value type. Extract picks a register method from the declared type.
 * When no type is declared, it picks one only if every enum value has the same kind. Each register
 * method validates the list first, keeps the values of its own kind, sets the nullable flag and
 * adds the definition to the registry. Anything that matches no branch is treated as a mixed enum,
 * with strings quoted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class EnumTypeExtractor : IReferenceTypeExtractor
{
    readonly GenerationOptions _schemaRegistry;
    readonly ISchemaClassifier _typeKindDetermination;

    public EnumTypeExtractor(GenerationOptions schemaRegistry, ISchemaClassifier typeKindDetermination)
    {
        _schemaRegistry = schemaRegistry;
        _typeKindDetermination = typeKindDetermination;
    }

    /// <summary>
    /// Schemas that are not classified as enumerations return without any change.
    /// </summary>
    public void Extract(string name, OpenApiSchema schema)
    {
        var typeKind = _typeKindDetermination.ResolveKind(schema);
        if (typeKind != SchemaKind.Enumeration)
        {
            return;
        }

        // && binds tighter than ||, so each test reads: the declared type matches, or the type is
        // absent and every value is of that kind. A declared type such as "array" or "object"
        // matches none of the branches and falls through to RegisterAsNamedScalar.
        if (schema.Type == "string" || schema.Type == null && IsStringEnum(schema))
        {
            RegisterAsScalar(schema, name);
            return;
        }

        if (schema.Type == "integer" || schema.Type == null && IsIntegerEnum(schema))
        {
            RegisterAsIntegerEnum(schema, name);
            return;
        }

        if (schema.Type == "number" || schema.Type == null && IsFloatEnum(schema))
        {
            RegisterAsFloatEnum(schema, name);
            return;
        }

        if (schema.Type == "boolean" || schema.Type == null && IsBooleanEnum(schema))
        {
            RegisterAsBooleanEnum(schema, name);
            return;
        }

        // This branch also receives an untyped enum with mixed value kinds, such as ["a", 1].
        RegisterAsNamedScalar(schema, name);
    }

    /// <summary>
    /// When Title is set, SourceName comes from a component path built from the title. Otherwise it
    /// comes from the name. Unlike the dictionary extractor, a name that is already a component
    /// path gets no special case.
    /// </summary>
    void RegisterAsScalar(OpenApiSchema schema, string name)
    {
        // The check has to run first because the loop below dereferences Enum with the
        // null-forgiving operator.
        ValidateEnumValues(schema, name);

        var enumValues = new List<string>();
        foreach (var enumValue in schema.Enum!)
        {
            // A value that is not a string is left out of Tags, so a declared "string" enum of
            // ["a", 5] ends up with just "a".
            if (enumValue is OpenApiString stringValue)
            {
                enumValues.Add(stringValue.Value);
            }
        }

        var registeredSchema = new SchemaDefinition
        {
            SourceName = string.IsNullOrEmpty(schema.Title) 
                ? IdentifierNaming.ToTypeName(name)
                : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Enumeration);
        registeredSchema.SetRange(SchemaValueType.String);
        // Tags holds the raw values in document order, and duplicates are kept.
        registeredSchema.Tags = enumValues;
        registeredSchema.SetIsEnabled(schema.Nullable);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterAsIntegerEnum(OpenApiSchema schema, string name)
    {
        ValidateEnumValues(schema, name);

        var enumValues = new List<string>();
        foreach (var enumValue in schema.Enum!)
        {
            // Only OpenApiInteger values are kept. Any other kind in a declared "integer" enum is
            // dropped.
            if (enumValue is OpenApiInteger intValue)
            {
                enumValues.Add(intValue.Value.ToString());
            }
        }

        var registeredSchema = new SchemaDefinition
        {
            SourceName = string.IsNullOrEmpty(schema.Title) 
                ? IdentifierNaming.ToTypeName(name)
                : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Enumeration);
        registeredSchema.SetRange(SchemaValueType.Integer);
        registeredSchema.Tags = enumValues;
        registeredSchema.SetIsEnabled(schema.Nullable);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterAsFloatEnum(OpenApiSchema schema, string name)
    {
        ValidateEnumValues(schema, name);

        var enumValues = new List<string>();
        foreach (var enumValue in schema.Enum!)
        {
            if (enumValue is OpenApiDouble doubleValue)
            {
                // The invariant culture keeps the decimal point, so 1.5 becomes "1.5" whatever the
                // machine's locale. Double and float values can be mixed in one list.
                enumValues.Add(doubleValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is OpenApiFloat floatValue)
            {
                enumValues.Add(floatValue.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        var registeredSchema = new SchemaDefinition
        {
            SourceName = string.IsNullOrEmpty(schema.Title) 
                ? IdentifierNaming.ToTypeName(name)
                : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Enumeration);
        registeredSchema.SetRange(SchemaValueType.Number);
        registeredSchema.Tags = enumValues;
        registeredSchema.SetIsEnabled(schema.Nullable);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterAsBooleanEnum(OpenApiSchema schema, string name)
    {
        ValidateEnumValues(schema, name);

        var enumValues = new List<string>();
        foreach (var enumValue in schema.Enum!)
        {
            if (enumValue is OpenApiBoolean booleanValue)
            {
                // Boolean.ToString gives "True" or "False", and lowering it gives the JSON
                // spelling "true" or "false".
                enumValues.Add(booleanValue.Value.ToString().ToLowerInvariant());
            }
        }

        var registeredSchema = new SchemaDefinition
        {
            SourceName = string.IsNullOrEmpty(schema.Title) 
                ? IdentifierNaming.ToTypeName(name)
                : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Enumeration);
        registeredSchema.SetRange(SchemaValueType.Boolean);
        registeredSchema.Tags = enumValues;
        registeredSchema.SetIsEnabled(schema.Nullable);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterAsNamedScalar(OpenApiSchema schema, string name)
    {
        ValidateEnumValues(schema, name);

        var enumValues = new List<string>();
        foreach (var enumValue in schema.Enum!)
        {
            if (enumValue is OpenApiString stringValue)
            {
                // Strings are wrapped in quotes so they can be told apart from other literals in a
                // mixed list: "a" becomes "\"a\"", while 1 stays "1".
                enumValues.Add($"\"{stringValue.Value}\"");
            }
            else if (enumValue is OpenApiInteger intValue)
            {
                enumValues.Add(intValue.Value.ToString());
            }
            else if (enumValue is OpenApiDouble doubleValue)
            {
                enumValues.Add(doubleValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is OpenApiFloat floatValue)
            {
                enumValues.Add(floatValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            else if (enumValue is OpenApiBoolean booleanValue)
            {
                enumValues.Add(booleanValue.Value.ToString().ToLowerInvariant());
            }
            else
            {
                enumValues.Add(enumValue?.ToString() ?? "null");
            }
        }

        var registeredSchema = new SchemaDefinition
        {
            SourceName = string.IsNullOrEmpty(schema.Title) 
                ? IdentifierNaming.ToTypeName(name)
                : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Enumeration);
        // Object is the range used for an enum whose values do not share one kind.
        registeredSchema.SetRange(SchemaValueType.Object);
        registeredSchema.Tags = enumValues;
        registeredSchema.SetIsEnabled(schema.Nullable);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    /// <summary>
    /// Throws NotSupportedException when the list is missing or empty, or when it holds a null
    /// entry. An untyped empty enum fails every Is…Enum test, reaches RegisterAsNamedScalar and
    /// throws here.
    /// </summary>
    void ValidateEnumValues(OpenApiSchema schema, string name)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
        {
            throw new NotSupportedException($"Schema '{name}' has no enum values");
        }

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue == null)
            {
                throw new NotSupportedException($"Schema '{name}' contains null enum value");
            }
        }
    }

    /// <summary>
    /// Returns false for a missing or empty list and true only when every value is a string. The
    /// integer and boolean tests below follow the same pattern.
    /// </summary>
    bool IsStringEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
            return false;

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is not OpenApiString)
                return false;
        }

        return true;
    }

    bool IsIntegerEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
            return false;

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is not OpenApiInteger)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Double and float values both count, so a list mixing the two still qualifies.
    /// </summary>
    bool IsFloatEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
            return false;

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is not OpenApiDouble && enumValue is not OpenApiFloat)
                return false;
        }

        return true;
    }

    bool IsBooleanEnum(OpenApiSchema schema)
    {
        if (schema.Enum == null || schema.Enum.Count == 0)
            return false;

        foreach (var enumValue in schema.Enum)
        {
            if (enumValue is not OpenApiBoolean)
                return false;
        }

        return true;
    }
}
