using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Abstractions;
using App.Bootstrap;

namespace App.Codegen;

internal class JsDocGenerator : IDocumentationGenerator
{
    private readonly IServiceNaming metadataProvider;

    /// <summary>
    /// A null naming service throws ArgumentNullException.
    /// </summary>
    public JsDocGenerator(IServiceNaming metadataProvider)
    {
        this.metadataProvider = metadataProvider ?? throw new ArgumentNullException("metadataProvider");
    }

    public virtual string BuildOperationComment(OperationModel operation, AngularOptions configuration, OperationParameters methodParameterGroup)
    {
        if (operation == null || !configuration.UseAuthentication())
        {
            return "";
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("/**");
        object obj = BuildSummary(operation);
        stringBuilder.AppendLine(" * " + obj);
        List<ParameterModel> list = operation.GetParameters();
        // A null parameter list counts as empty, so both the parameter section and its separator
        // line are skipped.
        bool flag;
        if (list != null)
        {
            flag = list.Any();
        }
        else
        {
            flag = false;
        }
        if (flag)
        {
            stringBuilder.AppendLine(" *");
            // In grouped mode the tags come from methodParameterGroup's grouped list rather than
            // from the operation's own parameters.
            if (methodParameterGroup.GetIsGrouped())
            {
                AppendOptionsParameters(stringBuilder, methodParameterGroup);
            }
            else
            {
                foreach (ParameterModel item in operation.GetParameters())
                {
                    object obj2 = BuildParameterComment(item);
                    stringBuilder.AppendLine(" * " + obj2);
                }
            }
        }
        stringBuilder.AppendLine(" *");
        object obj3 = BuildReturnsComment(operation, configuration);
        stringBuilder.AppendLine(" * " + obj3);

        if (operation.GetIsStreaming())
        {
            stringBuilder.AppendLine(" *");
            stringBuilder.AppendLine(" * @deprecated");
        }
        stringBuilder.Append(" */");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// A null service yields an empty string. The first line is the escaped output folder when one
    /// is set, otherwise "Service for &lt;namespace&gt; operations". The method count in the second
    /// sentence comes from GetIndentSize, and the remaining lines depend on flags on the
    /// description.
    /// </summary>
    public virtual string BuildServiceComment(ServiceDescription serviceClass, AngularOptions configuration, string frameworkSpecificInfo = null)
    {
        if (serviceClass == null)
        {
            return "";
        }
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("/**");
        object obj = (string.IsNullOrWhiteSpace(serviceClass.GetOutputFolder()) ? ("Service for " + serviceClass.GetRootNamespace() + " operations") : EscapeComment(serviceClass.GetOutputFolder()));
        stringBuilder.AppendLine(" * " + obj);
        stringBuilder.AppendLine(" *");
        stringBuilder.AppendLine(string.Format(" * This service provides {0} method(s) for interacting with {1} endpoints.", serviceClass.GetIndentSize(), serviceClass.GetRootNamespace()));
        if (serviceClass.GetEmitComments())
        {
            stringBuilder.AppendLine(" * Uses union types for enhanced type safety.");
        }
        if (serviceClass.GetUseStrictMode())
        {
            stringBuilder.AppendLine(" * Requires authentication for API access.");
        }
        // A null or empty name list leaves out the HTTP methods line.
        string[] array = serviceClass.GetIncludedNames();
        bool flag;
        if (array != null)
        {
            flag = array.Any();
        }
        else
        {
            flag = false;
        }
        if (flag)
        {
            string value = string.Join(", ", serviceClass.GetIncludedNames());
            stringBuilder.AppendLine(" * Supports HTTP methods: " + value);
        }
        if (serviceClass.GetSortMembers())
        {
            stringBuilder.AppendLine(" *");
            stringBuilder.AppendLine(" * Extends BaseApiService for common functionality including:");
            stringBuilder.AppendLine(" * - Error handling and retry logic");
            stringBuilder.AppendLine(" * - URL building utilities");
            stringBuilder.AppendLine(" * - Parameter and header management");
        }
        if (!string.IsNullOrWhiteSpace(frameworkSpecificInfo))
        {
            stringBuilder.AppendLine(" *");
            // Splitting on both '\n' and '\r' and dropping empty entries turns "a\r\nb" into the
            // lines "a" and "b", so Windows line endings add no blank lines, though intended blank
            // lines are dropped as well.
            string[] array2 = frameworkSpecificInfo.Split(new char[2] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string value2 in array2)
            {
                stringBuilder.AppendLine(" * " + value2);
            }
        }
        stringBuilder.Append(" */");
        return stringBuilder.ToString();
    }

    public virtual string BuildParameterComment(ParameterModel parameter)
    {
        if (parameter == null)
        {
            return "";
        }
        string text = (!string.IsNullOrEmpty(parameter.Placeholder) ? parameter.Placeholder : ToCamelCase(parameter.Label));
        object item = GetJsType(parameter);
        object item2 = GetParameterDescription(parameter);
        string arg = (parameter.GetIsRequired() ? "" : " (optional)");
        return $"@param {{{item}}} {text}{arg} {item2}";
    }

    public virtual string BuildReturnsComment(OperationModel operation, AngularOptions configuration)
    {
        string returnTypeWrapper = configuration.ReturnTypeWrapper;
        if (operation?.GetReturnType() == null)
        {
            if (string.IsNullOrWhiteSpace(returnTypeWrapper))
            {
                return "@returns {any} The API response";
            }
            return "@returns {" + returnTypeWrapper + "<any>} " + returnTypeWrapper + " with the API response";
        }
        string text = GetReturnType(operation.GetReturnType());
        string text2 = GetReturnTypeDescription(operation, returnTypeWrapper);
        if (!string.IsNullOrWhiteSpace(returnTypeWrapper))
        {
            return "@returns {" + returnTypeWrapper + "<" + text + ">} " + text2;
        }
        return "@returns {" + text + "} " + text2;
    }

    /// <summary>
    /// Starts with a tag for the options object itself, marked optional. Each grouped parameter
    /// then appears as "options.&lt;name&gt;", where the name comes from Hint rather than
    /// Placeholder and falls back to the camel-cased label.
    /// </summary>
    protected virtual void AppendOptionsParameters(StringBuilder sb, OperationParameters methodParameterGroup)
    {
        sb.AppendLine(" * @param {object} options (optional) Query parameters");
        foreach (ParameterModel parameter in methodParameterGroup.GetGroupedParameters())
        {
            object item = GetJsType(parameter);
            object item2 = GetParameterDescription(parameter);
            string arg = (parameter.GetIsRequired() ? "" : " (optional)");
            string text = (!string.IsNullOrEmpty(parameter.Hint) ? parameter.Hint : ToCamelCase(parameter.Label));
            sb.AppendLine($" * @param {{{item}}} options.{text}{arg} {item2}");
        }
    }

    /// <summary>
    /// Tries the Url first, then the Path, then a sentence built from the HTTP method and the last
    /// segment of GetAccept(); for example, method "delete" with accept "/orders" gives "Deletes an
    /// existing orders via the API".
    /// </summary>
    protected virtual string BuildSummary(OperationModel operation)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(operation.Url))
        {
            stringBuilder.Append(EscapeComment(operation.Url));
            // The line breaks and " * " prefixes are written here because the caller prefixes only
            // the first line of the summary.
            if (!string.IsNullOrWhiteSpace(operation.Path) && operation.Path != operation.Url)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(" *");
                stringBuilder.AppendLine();
                stringBuilder.Append(" * " + EscapeComment(operation.Path));
            }
            return stringBuilder.ToString();
        }
        if (!string.IsNullOrWhiteSpace(operation.Path))
        {
            return EscapeComment(operation.Path);
        }
        // Upper-casing lets "get" and "GET" hit the same case, and a null method becomes
        // "REQUEST", which falls to the default wording.
        string text = operation.GetHttpMethod()?.ToUpperInvariant() ?? "REQUEST";
        string text2 = GetResourceName(operation.GetAccept());
        string text3 = text switch
        {
            "GET" => "Retrieves " + text2 + " data from the API", 
            "POST" => "Creates a new " + text2 + " via the API", 
            "PUT" => "Updates an existing " + text2 + " via the API", 
            "PATCH" => "Partially updates an existing " + text2 + " via the API", 
            "DELETE" => "Deletes an existing " + text2 + " via the API", 
            _ => "Performs " + text + " operation on " + text2 + " via the API", 
        };
        return EscapeComment(text3);
    }

    protected virtual string GetParameterDescription(ParameterModel parameter)
    {
        string text;
        // A non-blank example becomes the whole description; otherwise the wording follows the
        // parameter location, and both paths are escaped.
        if (!string.IsNullOrWhiteSpace(parameter.GetExample()))
        {
            text = parameter.GetExample();
        }
        else
        {
            switch (parameter.GetValidator())
            {
                case ParameterLocation.Path:
                    text = "Path parameter for " + parameter.Label;
                    break;
                case ParameterLocation.Query:
                    text = "Query parameter for " + parameter.Label;
                    break;
                case ParameterLocation.Header:
                    text = "Header parameter for " + parameter.Label;
                    break;
                case ParameterLocation.Body:
                    text = "Request body parameter for " + parameter.Label;
                    break;
                default:
                    text = "Parameter for " + parameter.Label;
                    break;
            }
        }
        return EscapeComment(text);
    }

    /// <summary>
    /// The sentence starts with the wrapper, or "Result" when the wrapper is blank, and is not
    /// escaped. For example, a POST to "/items" with no wrapper gives "Result containing the
    /// created items data".
    /// </summary>
    protected virtual string GetReturnTypeDescription(OperationModel operation, string returnTypeWrapper)
    {
        string text = operation.GetHttpMethod()?.ToUpperInvariant() ?? "REQUEST";
        string text2 = GetResourceName(operation.GetAccept());
        string text3 = ((!string.IsNullOrWhiteSpace(returnTypeWrapper)) ? returnTypeWrapper : "Result");
        string text4 = text switch
        {
            "GET" => text3 + " containing the retrieved " + text2 + " data", 
            "POST" => text3 + " containing the created " + text2 + " data", 
            "PUT" => text3 + " containing the updated " + text2 + " data", 
            "PATCH" => text3 + " containing the updated " + text2 + " data", 
            "DELETE" => text3 + " confirming " + text2 + " deletion", 
            _ => text3 + " containing the " + text + " operation result", 
        };
        return text4;
    }

    /// <summary>
    /// A null type gives "any". A type name containing "$" is replaced by a name built from the
    /// parameter, so placeholder "filter" gives "$paramfilterType".
    /// </summary>
    protected virtual string GetJsType(ParameterModel parameter)
    {
        if (parameter.GetValueType() == null)
        {
            return "any";
        }
        string text = parameter.GetValueType().Name;
        if (!text.Contains("$"))
        {
            return text;
        }
        string text2 = (!string.IsNullOrEmpty(parameter.Placeholder) ? parameter.Placeholder : ToCamelCase(parameter.Label));
        return "$param" + text2 + "Type";
    }

    protected virtual string GetReturnType(ResponseModel returnType)
    {
        // Any template, interface or system type yields the fixed text "$returnType"; otherwise a
        // blank TypeName or "void" gives "void", and any other TypeName is used as it is.
        string text = ((returnType.GetTemplateType() != null || returnType.GetInterfaceType() != null || returnType.GetSystemType() != null) ? "$returnType" : ((string.IsNullOrWhiteSpace(returnType.TypeName) || returnType.TypeName == "void") ? "void" : returnType.TypeName));
        return text;
    }

    /// <summary>
    /// A null or blank path, or one made only of slashes, gives "resource". Braces are stripped, so
    /// "/users/{userId}" gives "userId".
    /// </summary>
    protected virtual string GetResourceName(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return "resource";
        }
        string[] array = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length != 0)
        {
            return array.Last().Replace("{", "").Replace("}", "");
        }
        return "resource";
    }

    /// <summary>
    /// Splits on '-', '_' and spaces. A name with one part is returned unchanged, so "UserID" stays
    /// "UserID", and a name made only of separators such as "--" comes back as it is. With several
    /// parts, the first is lower-cased and each later part is capitalised, so "API-key_ID" becomes
    /// "apiKeyId".
    /// </summary>
    protected virtual string ToCamelCase(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }
        string[] array = name.Split(new char[3] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length == 0)
        {
            return name;
        }
        if (array.Length == 1)
        {
            return array[0];
        }
        string text = array[0].ToLowerInvariant();
        for (int i = 1; i < array.Length; i++)
        {
            string text2 = char.ToUpperInvariant(array[i][0]).ToString();
            string text3 = ((array[i].Length <= 1) ? "" : array[i].Substring(1).ToLowerInvariant());
            text = text + text2 + text3;
        }
        return text;
    }

    protected virtual string EscapeComment(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text ?? "";
        }
        return text.Replace("/*", "/\\*").Replace("*/", "*\\/");
    }
}
