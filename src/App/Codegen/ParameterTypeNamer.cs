using System;
using Abstractions;
using Annotations;
using App.Bootstrap;
using Builders;

namespace App.Codegen;

/// <summary>
/// Assigns "$"-prefixed alias names to parameter and return types, and writes them out for
/// emission.
/// </summary>
internal class ParameterTypeNamer : ITypeNamer
{
    private readonly INamingService _namingService;

    public ParameterTypeNamer(INamingService namingService)
    {
        _namingService = namingService ?? throw new System.ArgumentNullException("namingService");
    }

    public string GetParameterTypeName(ParameterModel param)
    {
        if (param.TypeReference == null)
            return null;
        // Only types whose display name contains "$" get an alias. Every other parameter gets null
        // and is skipped when collecting.
        if (!param.TypeReference.Resolve().GetDisplayName().Contains("$"))
            return null;
        // Naming defaults are applied first so that PascalName is filled in before it is read.
        ParameterNamer.ApplyNamingDefaults(param, _namingService);
        var paramName = param.PascalName;
        return "$param" + paramName + "Type";
    }

    public string GetReturnTypeName(ResponseModel response)
    {
        if (response.Model != null || response.ClrType != null)
            return "$returnType";
        return null;
    }

    public void NameOperationTypes(OperationModel operation, IValueWriter unionTypes)
    {
        foreach (var param in operation.Parameters)
        {
            param.TypeAlias = GetParameterTypeName(param);
            CollectFromParameter(param, unionTypes);
        }

        CollectFromResponse(operation.Response, unionTypes);
    }

    public void NameParameterTypes(OperationModel operation)
    {
        foreach (var param in operation.Parameters)
            param.TypeAlias = GetParameterTypeName(param);
    }

    private void CollectFromParameter(ParameterModel param, IValueWriter unionTypes)
    {
        if (string.IsNullOrEmpty(param.TypeAlias))
            return;
        if (param.TypeReference == null)
            return;
        if (param.TypeReference.Resolve().GetDisplayName().Contains("$"))
            unionTypes.Write(param.TypeAlias, param.TypeReference);
    }

    /// <summary>
    /// Union cases take priority over any single return type. Indexes advance only for cases that
    /// were written, so skipped cases leave no gaps: "$returnUnion0", "$returnUnion1" and so on.
    /// </summary>
    private void CollectFromResponse(ResponseModel response, IValueWriter unionTypes)
    {
        if (response.UnionCases != null && System.Linq.Enumerable.Any(response.UnionCases))
        {
            var index = 0;
            foreach (var option in response.UnionCases)
            {
                if (option.TypeReference != null)
                {
                    unionTypes.Write(string.Format("$returnUnion{0}", index), option.TypeReference);
                    index++;
                }
                else if (option.Model != null)
                {
                    unionTypes.Write(string.Format("$returnUnion{0}", index), option.Model);
                    index++;
                }
                else if (option.ClrType != null)
                {
                    unionTypes.Write(string.Format("$returnUnion{0}", index), option.ClrType);
                    index++;
                }
            }

            return;
        }

        // For a single return type, the type reference is preferred over the model, and the model
        // over the CLR type.
        if (response.TypeReference != null)
        {
            unionTypes.Write("$returnType", response.TypeReference);
            return;
        }

        if (response.Model != null)
        {
            unionTypes.Write("$returnType", response.Model);
            return;
        }

        if (response.ClrType != null)
            unionTypes.Write("$returnType", response.ClrType);
    }
}
