/*
 * Emits the TypeScript body of a generated API method as text: a return statement that calls one
 * of three helpers with an object literal holding method, path, params, headers and body, plus an
 * optional list of date paths. The URL template comes from the rewriter, params from AnalyzeType
 * and headers from GetPropertiesInContext. When parameters are grouped into an options object,
 * ParameterPathFormatter supplies the accessors. Sections are appended in a fixed order and each
 * ends with a comma, and the body step removes that comma when no body is written.
 */
using Abstractions;
using App.Bootstrap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace App.Codegen
{
    internal class TypeScriptOperationWriter : IHttpCallGenerator
    {
        private readonly IRewriter urlTemplateGenerator;
        private readonly ITypeAnalyzer parameterHandlingService;
        private readonly IReturnTypeResolver returnTypeGenerator;

        public TypeScriptOperationWriter(
            IRewriter urlTemplateGenerator,
            ITypeAnalyzer parameterHandlingService,
            IReturnTypeResolver returnTypeGenerator)
        {
            this.urlTemplateGenerator = urlTemplateGenerator ?? throw new ArgumentNullException(nameof(urlTemplateGenerator));
            this.parameterHandlingService = parameterHandlingService ?? throw new ArgumentNullException(nameof(parameterHandlingService));
            this.returnTypeGenerator = returnTypeGenerator ?? throw new ArgumentNullException(nameof(returnTypeGenerator));
        }

        public string BuildOperationCall(OperationModel operation, ApiSettings options, OperationParameters parameters)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));
            if (options == null) throw new ArgumentNullException(nameof(options));

            var body = new StringBuilder();
            var urlTemplate = this.urlTemplateGenerator.RewriteTemplate(operation, options, parameters);
            // Only the first body-located parameter is used; if GetParameters returns null or
            // holds no body parameter, bodyParam stays null and no body line is written.
            var bodyParam = operation.GetParameters()?.Any(p => p.GetValidator() == ParameterLocation.Body) == true
                ? operation.GetParameters().First(p => p.GetValidator() == ParameterLocation.Body)
                : null;

            var returnType = this.returnTypeGenerator.GetReturnTypeName(operation);
            bool isVoidReturn = returnType == "void";
            // The void check is tested first, so a void return selects apiCallVoid even when the
            // return type is flagged for blob download.
            bool isFileDownload = operation.GetReturnType()?.GetIsNullableRef() == true;

            // For a return type User that is neither void nor a download, the helper call is
            // apiCall<User>.
            string apiCall = isVoidReturn ? "apiCallVoid" : 
                           isFileDownload ? "apiCallBlob" : 
                           $"apiCall<{returnType}>";

            // The doubled braces in the interpolated string produce a single literal brace in the
            // output.
            body.AppendLine($"    return {apiCall}({{");
            body.AppendLine($"      method: '{operation.GetHttpMethod()?.ToUpperInvariant() ?? "GET"}',");

            // Path
            if (urlTemplate.Contains("${"))
            {
                body.AppendLine($"      path: `{urlTemplate}`,");
            }
            else
            {
                body.AppendLine($"      path: '{urlTemplate}',");
            }
            // Parameters
            var parameterResult = this.parameterHandlingService.AnalyzeType(operation, parameters);
            // The params block is written only when RequiredParameters yields at least one entry;
            // entries whose GetIsRequired is false are emitted as conditional spreads.
            if (parameterResult.RequiredParameters().Any())
            {
                body.AppendLine("      params: {");
                // In grouped mode values are read through the options object, and optional entries
                // are spread in only when defined, so undefined keys never reach the params
                // object.
                if (parameters.GetIsGrouped())
                {
                    var optionsSuffix = ParameterPathFormatter.GetOptionsSuffix(parameters);
                    var paramLines = parameterResult.RequiredParameters().Select(p =>
                    {
                        var accessor = ParameterPathFormatter.FormatAccessor(p.Hint, parameters);
                        return p.GetIsRequired()
                            ? $"        '{p.Description}': {accessor}"
                            : $"        ...(options{optionsSuffix}.{p.Hint} !== undefined && {{ '{p.Description}': options.{p.Hint} }})";
                    });
                    // Joining with comma-newline leaves no comma after the last entry.
                    body.AppendLine(string.Join(",\n", paramLines));
                }
                else
                {
                    // For an optional entry with Description q and Placeholder query, this yields
                    // ...(query !== undefined && { 'q': query }), which spreads nothing when query
                    // is undefined.
                    var paramLines = parameterResult.RequiredParameters().Select(p => 
                        p.GetIsRequired() 
                            ? $"        '{p.Description}': {p.Placeholder}" 
                            : $"        ...({p.Placeholder} !== undefined && {{ '{p.Description}': {p.Placeholder} }})");
                    body.AppendLine(string.Join(",\n", paramLines));
                }
                
                body.AppendLine("      },");
            }

            // Headers
            var headerParams = this.parameterHandlingService.GetPropertiesInContext(operation, options);
            // Every header is emitted as a conditional spread and wrapped in String(), so numeric
            // or boolean values become string header values.
            if (headerParams.Any())
            {
                body.AppendLine("      headers: {");
                
                if (parameters.GetIsGrouped())
                {
                    var optionsAccessor = ParameterPathFormatter.GetOptionsSuffix(parameters);
                    var headerLines = headerParams.Select(p => 
                        $"        ...(options{optionsAccessor}.{p.Hint} !== undefined && {{ '{p.Description}': String(options.{p.Hint}) }})");
                    body.AppendLine(string.Join(",\n", headerLines));
                }
                else
                {
                    var headerLines = headerParams.Select(p => 
                        $"        ...({p.Placeholder} !== undefined && {{ '{p.Description}': String({p.Placeholder}) }})");
                    body.AppendLine(string.Join(",\n", headerLines));
                }
                body.AppendLine("      },");
            }

            // Body
            if (bodyParam != null && bodyParam != null)
            {
                // Grouped mode reaches the body through the formatter accessor; otherwise the
                // placeholder name is used directly.
                var bodyExpression = parameters.GetIsGrouped()
                    ? ParameterPathFormatter.FormatAccessor(bodyParam.Hint, parameters)
                    : bodyParam.Placeholder;
                
                body.AppendLine($"      body: {bodyExpression}");
            }
            else
            {
                // If we didn't write a body, ensure we don't have a trailing comma from previous sections
                string currentContent = body.ToString().TrimEnd();
                if (currentContent.EndsWith(","))
                {
                    // Remove the trailing comma and any whitespace after it
                    body.Clear();
                    body.Append(currentContent.Substring(0, currentContent.Length - 1));
                    body.AppendLine();
                }
            }

            // Date paths
            List<string>? datePaths = null;
            // Date paths are read only when GenerateComments is set and the call returns parsed
            // data; the DatePaths entry must be a non-empty List<string>, and a value of any other
            // type is ignored.
            if (options.GenerateComments() && !isFileDownload && !isVoidReturn && 
                operation.GetOptions().TryGetValue("DatePaths", out var datePathsValue))
            {
                if (datePathsValue is List<string> dates && dates.Count > 0)
                {
                    datePaths = dates;
                }
            }

            if (datePaths != null && datePaths.Count > 0)
            {
                var datesFormatted = "[" + string.Join(", ", datePaths.Select(p => $"'{p}'")) + "]";
                // For paths a and b.c this writes }, ['a', 'b.c']); which passes the list as a
                // second argument to the helper call.
                body.AppendLine($"    }}, {datesFormatted});");
            }
            else
            {
                body.AppendLine("    });");
            }

            return body.ToString();
        }

        /// <summary>
        /// Returns a fixed empty object literal whatever the operation or forHook value.
        /// </summary>
        public string BuildEmptyOptions(OperationModel operation, bool forHook)
        {
            return "{}";
        }
    }
}
