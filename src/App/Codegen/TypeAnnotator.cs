using System;
using Abstractions;
using Annotations;
using App.Bootstrap;
using Builders;

namespace App.Codegen;

/// <summary>
/// React-specific type annotations for parameters and return types
/// </summary>
internal class TypeAnnotator : ITemplateReferenceService
{
    private readonly INamingService namingService;

    public TypeAnnotator(INamingService namingService)
    {
        this.namingService = namingService ?? throw new ArgumentNullException(nameof(namingService));
    }

    /// <summary>
    /// Gets TypeScript type name for a single parameter
    /// </summary>
    public string? GetParameterTypeAnnotation(ParameterModel parameter)
    {
        if (parameter.GetValueType() == null)
        {
            return null;
        }

        // Only parameters whose schema reference holds a $ placeholder get a type name
        var typeName = parameter.GetValueType().Name;
        // References without "$" get null, which callers store through SetFormat.
        if (!typeName.Contains("$"))
        {
            return null;
        }

        // Apply the naming defaults to the parameter
        ParameterNamer.ApplyNamingDefaults(parameter, namingService);

        string schemaName = parameter.Placeholder;

        return $"$param{schemaName}Type";
    }

    /// <summary>
    /// Gets TypeScript type name for a return type
    /// </summary>
    public string? GetReturnTypeAnnotation(ResponseModel returnType)
    {
        // Null input gives null. Template types get no annotation here, although the client
        // generator binds them first.
        if (returnType?.GetInterfaceType() != null || returnType?.GetSystemType() != null)
        {
            return "$returnType";
        }

        return null;
    }

    /// <summary>
    /// Updates the type names of all parameters in an endpoint definition
    /// </summary>
    public void ApplyParameterAnnotations(OperationModel endpoint)
    {
        if (endpoint == null) return;

        if (endpoint.GetParameters() != null)
        {
            foreach (var parameter in endpoint.GetParameters())
            {
                parameter.SetFormat(GetParameterTypeAnnotation(parameter));
            }
        }
    }

    /// <summary>
    /// Updates the type names of all parameters and binds them and the return type to the writer
    /// </summary>
    public void AnnotateOperation(OperationModel endpoint, IValueWriter writer)
    {
        if (endpoint == null || writer == null) return;

        if (endpoint.GetParameters() != null)
        {
            foreach (var parameter in endpoint.GetParameters())
            {
                // The format must be set first, because BindParameterType reads GetFormat.
                parameter.SetFormat(GetParameterTypeAnnotation(parameter));
                BindParameterType(parameter, writer);
            }
        }

        if (endpoint.GetReturnType() != null)
        {
            BindReturnType(endpoint.GetReturnType(), writer);
        }
    }

    /// <summary>
    /// Binds the type of a parameter to its type name
    /// </summary>
    private void BindParameterType(ParameterModel parameter, IValueWriter writer)
    {
        if (string.IsNullOrEmpty(parameter.GetFormat()) || parameter.GetValueType() == null)
        {
            return;
        }

        if (parameter.GetValueType().Name.Contains("$"))
        {
            writer.AddPlaceholder(parameter.GetFormat(), parameter.GetValueType());
        }
    }

    /// <summary>
    /// Binds the return type to its type name
    /// </summary>
    private void BindReturnType(ResponseModel returnType, IValueWriter writer)
    {
        var typeName = GetReturnTypeAnnotation(returnType);
        if (string.IsNullOrEmpty(typeName))
        {
            return;
        }

        // The interface type takes precedence over the system type when both are present.
        if (returnType.GetInterfaceType() != null)
        {
            writer.AddPlaceholder(typeName, returnType.GetInterfaceType());
            return;
        }

        if (returnType.GetSystemType() != null)
        {
            writer.AddPlaceholder(typeName, returnType.GetSystemType());
        }
    }
}
