/*
 * Maps TypeScript type names to CLR types and recognizes built-in names for the React target.
 * Lookups are case-sensitive exact matches; alias, dictionary and declaration-prefix queries
 * answer null or false for any name.
 */
using System;
using System.Collections.Generic;
using Abstractions;

namespace OpenApiReact;

class TypeScriptTypeMapper : ITypeScriptTypeMapper
{
    /// <summary>
    /// Uses the default case-sensitive string comparison, so "Date" is found but "date" is not.
    /// </summary>
    private static readonly HashSet<string> reactBaseTypes = new HashSet<string>
    {
        "string", "number", "boolean", "any", "unknown", "void", "never", "object",
        "null", "undefined", "bigint", "symbol",
        "Blob", "File", "FormData", "ArrayBuffer", "DataView",
        "Date", "Error", "RegExp",
        "Promise", "Map", "Set", "WeakMap", "WeakSet"
    };

    public bool IsBuiltInTypeName(string name)
    {
        return !string.IsNullOrEmpty(name) && reactBaseTypes.Contains(name);
    }

    public Type? GetClrType(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // Every name in the built-in set has a case here, so a name IsBuiltInTypeName accepts
        // never maps to null. Only a few get specific CLR types, e.g. number gives double, bigint
        // gives long and Date gives DateTime; the rest map to object.
        return name switch
        {
            // Primitive TypeScript types
            "string" => typeof(string),
            "number" => typeof(double),
            "boolean" => typeof(bool),
            "object" => typeof(object),
            "void" => typeof(void),

            // Web/Browser types → use object
            "Blob" => typeof(object),
            "File" => typeof(object),
            "FormData" => typeof(object),
            "ArrayBuffer" => typeof(object),
            "DataView" => typeof(object),

            // Date and Error types
            "Date" => typeof(DateTime),
            "Error" => typeof(Exception),

            // Regular expression - use object as placeholder
            "RegExp" => typeof(object),

            // Special TypeScript types → use object
            "any" => typeof(object),
            "unknown" => typeof(object),
            "never" => typeof(object),
            "null" => typeof(object),
            "undefined" => typeof(object),
            "bigint" => typeof(long),
            "symbol" => typeof(object),

            // Generic built-in types → use object
            "Promise" => typeof(object),
            "Map" => typeof(object),
            "Set" => typeof(object),
            "WeakMap" => typeof(object),
            "WeakSet" => typeof(object),

            _ => null
        };
    }

    /// <summary>
    /// No aliases are defined, so this returns null for every name.
    /// </summary>
    public string? GetTypeAlias(string name)
    {
        return null;
    }

    public bool IsDictionaryType(string name)
    {
        return false;
    }

    public string? GetDeclarationPrefix(string name)
    {
        return null;
    }
}
