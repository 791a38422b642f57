/*
 * Turns an operation's path template into the body of a JavaScript template literal by replacing
 * parameter placeholders with ${...} expressions. RewriteTemplate reads the path from
 * operation.GetAccept(), applies naming defaults to each parameter through the injected naming
 * service, and then runs two passes of case-insensitive regex replacements: path-located
 * parameters in three brace forms, then every parameter in three OData key forms. When parameters
 * are grouped, the expressions read from an options object, using options?. when none of the
 * parameters is required.
 */
using System;
using System.Linq;

using System.Text.RegularExpressions;
using Abstractions;
using Annotations;
using App.Bootstrap;

namespace App.Codegen
{
    internal class TemplateOptionsRewriter : IRewriter
    {
        private readonly INamingService _namingService;

        /// <summary>
        /// A null naming service throws here, at construction, rather than on the first rewrite.
        /// </summary>
        public TemplateOptionsRewriter(INamingService namingService)
        {
            _namingService = namingService ?? throw new ArgumentNullException("namingService");
        }

        #region URL Template Methods

        public string RewriteTemplate(
            OperationModel operation,
            AngularOptions angularOptions,
            OperationParameters operationParameters)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            // Convert OpenAPI path template to fetch template literal
            // e.g., /users/{id} -> /users/${id}
            var path = operation.GetAccept() ?? string.Empty;

            // Determine if we should use options?.param (with question mark) or options.param
            bool useOptionalChaining = false;
            // Optional chaining is used only for grouped parameters with none required; an empty
            // non-null list also counts, since All is true on no elements, while a null list keeps
            // plain options.
            if (operationParameters.GetIsGrouped())
            {
                var allParams = operation.GetParameters()?.All(p => !p.GetIsRequired()) ?? false;
                if (allParams)
                {
                    useOptionalChaining = true;
                }
            }

            string result = path;

            // Replace path parameter placeholders: {id} -> ${options.id}
            if (operation.GetParameters() != null)
            {
                foreach (var p in operation.GetParameters().Where(p => p.GetValidator() == ParameterLocation.Path))
                {
                    ParameterNamer.ApplyNamingDefaults(p, _namingService);
                    // The name matched in the template falls back to Label when GetName() returns
                    // null, while the replacement always uses Placeholder.
                    var paramName = p.GetName() ?? p.Label;

                    // Replace {paramName:...} first (constrained form)
                    var constrainedPattern = "{" + paramName + ":.*?}";
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result, constrainedPattern, "${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}", RegexOptions.IgnoreCase);

                    // Replace {paramName?} (optional form without constraints)
                    var optionalPattern = "{" + paramName + "\\?}";
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result, optionalPattern, "${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}", RegexOptions.IgnoreCase);

                    // Replace {paramName} (plain form)
                    var plainPattern = "{" + paramName + "}";
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result, plainPattern, "${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}", RegexOptions.IgnoreCase);
                }
            }

            // This pass covers every parameter regardless of location, so keys written inside the
            // path, e.g. Users(id='@id'), become Users(id='${options.id}'); ApplyNamingDefaults
            // runs again for each parameter.
            if (operation.GetParameters() != null)
            {
                // Also handle OData key syntax: paramName='@paramName', paramName=@paramName or paramName={paramName}
                foreach (var p in operation.GetParameters())
                {
                    ParameterNamer.ApplyNamingDefaults(p, _namingService);
                    var paramName = p.GetName() ?? p.Label;

                    // First handle OData key syntax with quotes: paramName='@paramName'
                    var escapedParamName = System.Text.RegularExpressions.Regex.Escape(paramName);
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result,
                        escapedParamName + "='@" + escapedParamName + "'",
                        paramName + "='${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}'",
                        RegexOptions.IgnoreCase);

                    // Then handle OData key syntax without quotes: paramName=@paramName
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result,
                        escapedParamName + "=@" + escapedParamName,
                        paramName + "=${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}",
                        RegexOptions.IgnoreCase);

                    // OData syntax with plain brace encoding: paramName={paramName}
                    result = System.Text.RegularExpressions.Regex.Replace(
                        result,
                        escapedParamName + "={" + escapedParamName + "}",
                        paramName + "=${" + (operationParameters.GetIsGrouped() ? (useOptionalChaining ? "options?." : "options.") + p.Placeholder : p.Placeholder) + "}",
                        RegexOptions.IgnoreCase);
                }
            }

            return result;
        }

        #endregion
    }
}
