/*
 * Gives placeholder type names to an operation's parameters and return type, and registers the
 * types behind those names with an IValueWriter. NameOperationTypes stores each parameter's name
 * as its format, and CollectFromParameter then reads that format back to register the value type.
 * The return type is registered under "$returnType" or under numbered "$returnUnion" names.
 * NameParameterTypes does the naming step alone.
 */
using System;
using Abstractions;
using Annotations;
using App.Bootstrap;
using Builders;

namespace App.Codegen;

internal class ParameterTypeNamer : App.Bootstrap.ITypeNamer
{
    private readonly INamingService _namingService;

    public ParameterTypeNamer(INamingService namingService)
    {
        // Fails at construction because GetParameterTypeName hands this service to
        // ParameterNamer.ApplyNamingDefaults.
        _namingService = namingService ?? throw new System.ArgumentNullException("namingService");
    }

    public string GetParameterTypeName(ParameterModel param)
    {
        if (param.GetValueType() == null)
            return null;
        if (!param.GetValueType().Name.Contains("$"))
            return null;
        // Naming defaults are applied first so that Placeholder is filled in before it is read.
        ParameterNamer.ApplyNamingDefaults(param, _namingService);
        var paramName = param.Placeholder;
        // With a Placeholder of "Id" this yields "$paramIdType".
        return "$param" + paramName + "Type";
    }

    public string GetReturnTypeName(ResponseModel response)
    {
        // Template-only responses get null here, though CollectFromResponse still registers them.
        if (response.GetInterfaceType() != null || response.GetSystemType() != null)
            return "$returnType";
        return null;
    }

    public void NameOperationTypes(OperationModel operation, IValueWriter unionTypes)
    {
        foreach (var param in operation.GetParameters())
        {
            // Order matters: CollectFromParameter skips a null or empty format, so a parameter
            // whose type name lacks "$" is never registered.
            param.SetFormat(GetParameterTypeName(param));
            CollectFromParameter(param, unionTypes);
        }

        CollectFromResponse(operation.GetReturnType(), unionTypes);
    }

    public void NameParameterTypes(OperationModel operation)
    {
        foreach (var param in operation.GetParameters())
            param.SetFormat(GetParameterTypeName(param));
    }

    private void CollectFromParameter(ParameterModel param, IValueWriter unionTypes)
    {
        if (string.IsNullOrEmpty(param.GetFormat()))
            return;
        if (param.GetValueType() == null)
            return;
        if (param.GetValueType().Name.Contains("$"))
            unionTypes.AddPlaceholder(param.GetFormat(), param.GetValueType());
    }

    private void CollectFromResponse(ResponseModel response, IValueWriter unionTypes)
    {
        if (response.Parameters != null && System.Linq.Enumerable.Any(response.Parameters))
        {
            // index counts only options that have a type, so there are no gaps. If the second of
            // three options is typeless, the first and third become $returnUnion0 and
            // $returnUnion1.
            var index = 0;
            foreach (var option in response.Parameters)
            {
                if (option.GetTemplateType() != null)
                {
                    unionTypes.AddPlaceholder(string.Format("$returnUnion{0}", index), option.GetTemplateType());
                    index++;
                }
                else if (option.GetInterfaceType() != null)
                {
                    unionTypes.AddPlaceholder(string.Format("$returnUnion{0}", index), option.GetInterfaceType());
                    index++;
                }
                else if (option.GetSystemType() != null)
                {
                    unionTypes.AddPlaceholder(string.Format("$returnUnion{0}", index), option.GetSystemType());
                    index++;
                }
            }

            return;
        }

        // Template type wins over interface type, which wins over system type. Only one is
        // registered.
        if (response.GetTemplateType() != null)
        {
            unionTypes.AddPlaceholder("$returnType", response.GetTemplateType());
            return;
        }

        if (response.GetInterfaceType() != null)
        {
            unionTypes.AddPlaceholder("$returnType", response.GetInterfaceType());
            return;
        }

        if (response.GetSystemType() != null)
            unionTypes.AddPlaceholder("$returnType", response.GetSystemType());
    }
}
