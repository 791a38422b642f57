/*
 * Produces the return type text for an operation's generated signature. It is "void" when the
 * operation has no return type, a placeholder token such as "$returnType" or "$returnUnionN" for
 * types named later, or literal type names. The checks run in a fixed order: template type, then
 * the union over Parameters, then interface or system type, then TypeName. An optional return type
 * appends " | null".
 */
using EvteNia.Http.Shared;
using Microsoft.OpenApi.Models;
using System;
using System.Linq;
using Abstractions;
using App.Bootstrap;

namespace App.Codegen;

internal class ReturnTypeNameProvider : IReturnTypeResolver
{

    public string GetReturnTypeName(OperationModel operation)
    {
        if (operation.GetReturnType() == null)
        {
            return "void";
        }

        // If explicit return type is set, return it directly
        if (operation.GetReturnType()!.GetTemplateType() != null)
        {
            // A template type takes precedence over every later check and is emitted as the single
            // placeholder token.
            string returnType = "$returnType";
            if (operation.GetReturnType().GetIsOptional() == true)
                return returnType + " | null";
            else
                return returnType;
        }

        // If return types are present from multiple content types, generate union
        if (operation.GetReturnType().Parameters != null && operation.GetReturnType().Parameters!.Any())
        {
            var types = new System.Collections.Generic.List<string>();
            // The index advances only for placeholder entries, so named entries use up no numbers.
            // For example, system type, then "Foo", then interface gives "$returnUnion0 | Foo |
            // $returnUnion1".
            int returnUnionIndex = 0;
            foreach (var returnType in operation.GetReturnType().Parameters!)
            {
                if (returnType.GetSystemType() != null)
                {
                    types.Add($"$returnUnion{returnUnionIndex}");
                    returnUnionIndex++;
                }
                else if (returnType.GetInterfaceType() != null || returnType.GetTemplateType() != null)
                {
                    types.Add($"$returnUnion{returnUnionIndex}");
                    returnUnionIndex++;
                }
                else if (!String.IsNullOrWhiteSpace(returnType.GetName()))
                {
                    // Dotted names are flattened. For example, "models.user_info" becomes "Models"
                    // plus "UserInfo", giving "ModelsUserInfo". Names without a dot are kept
                    // unchanged.
                    string second = returnType.GetName()!;
                    if(second.Contains('.'))
                    {
                        // convert namespace to filename, e.g. EvteNia.Http.OpenApi.Services.GeneratedReturnTypes -> EvteNiaHttpOpenApiServicesGeneratedReturnTypes
                        second = ConvertNamespaceToFilename(second);
                    }
                    types.Add(second);
                }
            }
            // Distinct drops repeated literal names, because placeholders are already unique. If
            // no parameter yields an entry, execution falls through to the checks below.
            var distinctTypes = types.Distinct().ToList();
            if (distinctTypes.Any())
            {
                string returnTypeString = string.Join(" | ", distinctTypes);
                if (operation.GetReturnType().GetIsOptional() == true)
                    return returnTypeString + " | null";
                else
                    return returnTypeString;
            }
        }

        if (operation.GetReturnType().GetInterfaceType() != null || operation.GetReturnType().GetSystemType() != null)
        {
            if (operation.GetReturnType().GetIsOptional() == true)
                return "$returnType" + " | null";
            else
                return "$returnType";
        }

        // A null TypeName is treated as void, and void is never made nullable.
        string returnTypeName = operation.GetReturnType().TypeName ?? "void";
        if (returnTypeName == "void")
        {
            return returnTypeName;
        }
        if (operation.GetReturnType().GetIsOptional() == true)
            return returnTypeName + " | null";
        else
            return returnTypeName;
    }

    private string ConvertNamespaceToFilename(string type)
    {
        var parts = type.Split('.');
        return String.Join("", parts.Select(ConvertFilenameToPascalCase));
    }

    private string ConvertFilenameToPascalCase(string s)
    {
        if (string.IsNullOrEmpty(s)) return s;

        // Check if the string contains an underscore
        if (s.Contains('_'))
        {
            var parts = s.Split('_');
            // Each underscore piece gets an uppercase first letter and a lowercased rest, so
            // "USER_ID" becomes "UserId". Empty pieces from "__" add nothing.
            return String.Join("", parts.Select(p =>
                string.IsNullOrEmpty(p) ? p : char.ToUpper(p[0]) + p.Substring(1).ToLowerInvariant()));
        }

        // Handle strings without underscores
        return char.ToUpper(s[0]) + s.Substring(1);
    }
}
