/*
 * Produces TypeScript source text: exported union, alias and Record declarations, nullable
 * suffixes, inline unions, line comments and helper utility types. The declaration writers throw
 * when a required name or member list is null or empty, while AppendNullable and FormatComment
 * pass such input through. MatchesTypeMapping relies on the private MapOpenApiType to turn an
 * OpenAPI type and format into a TypeScript name before comparing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Abstractions;

namespace OpenApiReact;

class TypeScriptDeclarationWriter : IEmitOptionsProvider
{
    /// <summary>
    /// Members are inserted as given, neither validated nor deduplicated; e.g. Pet with [Cat, Dog]
    /// yields export type Pet = Cat | Dog;.
    /// </summary>
    public string WriteUnionDeclaration(string typeName, List<string> memberExpressions)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            throw new ArgumentNullException(nameof(typeName));
        }

        // A null list and an empty list are rejected alike, so a union with zero members is never
        // emitted.
        if (memberExpressions == null || !memberExpressions.Any())
        {
            throw new ArgumentException("Union must have at least one member", nameof(memberExpressions));
        }

        // TypeScript union: type Name = Type1 | Type2 | Type3;
        return $"export type {typeName} = {string.Join(" | ", memberExpressions)};";
    }

    /// <summary>
    /// Both names must be non-empty; e.g. UserId and string give export type UserId = string;.
    /// </summary>
    public string WriteAliasDeclaration(string typeName, string baseType)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            throw new ArgumentNullException(nameof(typeName));
        }
        if (string.IsNullOrEmpty(baseType))
        {
            throw new ArgumentNullException(nameof(baseType));
        }
        return $"export type {typeName} = {baseType};";
    }

    public string WriteDictionaryDeclaration(string typeName, string keyType, string valueType)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            throw new ArgumentNullException(nameof(typeName));
        }
        if (string.IsNullOrEmpty(keyType))
        {
            throw new ArgumentNullException(nameof(keyType));
        }
        if (string.IsNullOrEmpty(valueType))
        {
            throw new ArgumentNullException(nameof(valueType));
        }
        // Key and value go straight into Record<K, V>; e.g. Scores, string, number gives export
        // type Scores = Record<string, number>;.
        return $"export type {typeName} = Record<{keyType}, {valueType}>;";
    }

    /// <summary>
    /// Check order matters: empty input and non-nullable types return unchanged first, so
    /// isOptional only affects nullable expressions not yet carrying a null member.
    /// </summary>
    public string AppendNullable(string typeExpression, bool isNullable, bool isOptional = false)
    {
        if (string.IsNullOrEmpty(typeExpression))
        {
            return typeExpression;
        }

        // Never wrap non-nullable types
        if (!isNullable)
        {
            return typeExpression;
        }

        // TypeScript union type: Type | null
        // Check if it's already nullable (contains | null) - don't double-wrap
        if (typeExpression.Contains(" | null"))
        {
            return typeExpression;
        }

        // For Named Schemas in OneOf/AnyOf unions, wrap in parentheses: (Type) | null
        if (isOptional)
        {
            // e.g. Cat | Dog becomes (Cat | Dog) | null, while the fallthrough below turns string
            // into string | null.
            return $"({typeExpression}) | null";
        }

        // Standard nullable type (non-union members)
        return $"{typeExpression} | null";
    }

    /// <summary>
    /// Returns only the joined members with no declaration around them, so the result can sit
    /// inside a larger type expression.
    /// </summary>
    public string BuildInlineUnion(List<string> memberPlaceholders)
    {
        if (memberPlaceholders == null || !memberPlaceholders.Any())
        {
            throw new ArgumentException("Inline union must have at least one member", nameof(memberPlaceholders));
        }

        // TypeScript uses same syntax for inline unions
        return string.Join(" | ", memberPlaceholders);
    }

    public string GetFileExtension()
    {
        return ".ts";
    }

    public string GetUnionTypesFeatureName()
    {
        return "union-types";
    }

    public string GetAliasTypesFeatureName()
    {
        return "alias-types";
    }

    public string GetDictionaryTypesFeatureName()
    {
        return "dictionary-types";
    }

    /// <summary>
    /// Lazily yields declaration text for the requested kind; Xor yields three strings and OneOf
    /// two, the others one, and a kind with no case yields nothing. The OneOf text refers to XOR,
    /// so it compiles only alongside the Xor helper's output.
    /// </summary>
    public IEnumerable<string> GetHelperTypeDeclarations(HelperTypeKind kind)
    {
        switch (kind)
        {
            case HelperTypeKind.Intersection:
                // IntersectionMerge utility type for flattening intersections
                yield return "// Helper type for merging intersection types\ntype IntersectionMerge<T> = T extends object\n  ? { [K in keyof T]: T[K] }\n  : T;";
                yield break;

            case HelperTypeKind.DeepPartial:
                yield return "// Helper type for deep partial types\ntype DeepPartial<T> = T extends object\n  ? { [K in keyof T]?: DeepPartial<T[K]> }\n  : T;";
                yield break;

            case HelperTypeKind.RecursiveUnion:
                yield return "// Helper for recursive union types\ntype RecursiveUnion<T> = T | { nested?: RecursiveUnion<T> };";
                yield break;

            case HelperTypeKind.Xor:
                // XOR utility type for exclusive unions
                yield return "// XOR type helper for exclusive unions";
                yield return "type XOR<T, U> = (T | U) extends object\n  ? (Without<T, U> & U) | (Without<U, T> & T)\n  : T | U;";
                yield return "type Without<T, U> = { [P in Exclude<keyof T, keyof U>]?: never };";
                yield break;

            case HelperTypeKind.OneOf:
                // OneOf utility type for exclusive unions
                yield return "// OneOf helper for union types";
                yield return "type OneOf<T extends ReadonlyArray<any>> = T extends ReadonlyArray<infer U>\n  ? U extends any\n    ? U extends object\n      ? XOR<U, OneOf<Exclude<T, U>>>\n      : U\n    : never\n  : never;";
                yield break;
        }
    }

    public string GetNullTypeName()
    {
        return "null";
    }

    /// <summary>
    /// Null or empty text yields a bare //.
    /// </summary>
    public string FormatComment(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "//";
        }

        return "// " + text;
    }

    /// <summary>
    /// Returns false for an empty typeName or null clrType; otherwise compares typeName to the
    /// mapped name, ignoring case. e.g. date with string/date-time maps to Date and matches. An
    /// unknown OpenAPI type maps to empty, which a non-empty typeName never equals.
    /// </summary>
    public bool MatchesTypeMapping(string typeName, Type clrType, string openApiType, string format)
    {
        if (string.IsNullOrEmpty(typeName) || clrType == null)
        {
            return false;
        }

        var mappedType = MapOpenApiType(openApiType, format);
        return typeName.Equals(mappedType, StringComparison.OrdinalIgnoreCase);
    }

    public bool IsMultiLineDeclaration(string declaration, IReadOnlyCollection<string> members)
    {
        return false;
    }

    /// <summary>
    /// Lower-cases before matching: a string with date, date-time or datetime format becomes Date,
    /// other formats stay string, integer becomes number, and unknown types give empty.
    /// </summary>
    private string MapOpenApiType(string openApiType, string format)
    {
        if (string.IsNullOrEmpty(openApiType))
        {
            return string.Empty;
        }

        var normalizedType = openApiType.ToLowerInvariant();

        // String formats that represent dates map to Date
        if (normalizedType == "string" && !string.IsNullOrEmpty(format))
        {
            return format.ToLowerInvariant() switch
            {
                "date" => "Date",
                "date-time" => "Date",
                "datetime" => "Date",
                _ => "string"
            };
        }

        return normalizedType switch
        {
            "string" => "string",
            "number" => "number",
            "integer" => "number",
            "boolean" => "boolean",
            "object" => "object",
            "any" => "any",
            "unknown" => "unknown",
            "void" => "void",
            "never" => "never",
            "date" => "Date",
            "datetime" => "Date",
            _ => string.Empty
        };
    }

    public bool SupportsHelperTypes => true;
}
