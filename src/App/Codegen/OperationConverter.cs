/*
 * Turns an operation's parameter list into TypeScript-style signature text, plus a parameter group
 * for query handling. OperationSignatureBuilder.ResolveTypeName does one of two things. It either
 * joins each parameter as "name: type", with required parameters first and then optional ones
 * marked "?", or, past a count threshold, it folds all of them into one "options" object.
 * Templated types are swapped for "$param…Type" placeholders, which a returned action later
 * registers on a writer. OperationParameterFilter.AnalyzeType reads the OperationParameters filled
 * there: for a grouped signature it takes the query parameters from that grouped list instead of
 * the operation. ResolveContractType runs the signature step and registers the result on a
 * contract.
 */
#nullable enable

using Abstractions;
using Annotations;
using App.Bootstrap;
using App.OpenApi.Filters;
using Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Codegen
{
    /// <summary>
    /// Selects the parameters of an operation
    /// </summary>
    internal class OperationParameterFilter : ITypeAnalyzer
    {
        #region ParameterHandling

        /// <summary>
        /// Returns the parameters in a 'compatible' convention.
        /// </summary>
        public ParameterGroup AnalyzeType(OperationModel operation, OperationParameters parametersResult)
        {
            if (operation is null) { throw new ArgumentNullException(nameof(operation)); }
            if (parametersResult is null) { throw new ArgumentNullException(nameof(parametersResult)); }

            ParameterGroup result = new ParameterGroup();
            // Seeds the group with the operation's query parameters; the later branches either
            // keep, replace or annotate this list.
            result.RequiredParameters(GetProperties(operation));

            // An operation without query parameters returns an empty group with no flags set.
            if (!result.RequiredParameters().Any())
            { return result; }

            // For a grouped signature, the query parameters come from parametersResult rather
            // than from the operation, and IsArray is set.
            if (parametersResult.GetIsGrouped())
            {
                // A grouped signature with no query parameters among its grouped list falls
                // through to the single-parameter check below.
                if (parametersResult.GetGroupedParameters().Any(p => p.GetValidator() == ParameterLocation.Query))
                {
                    result.IsArray(true);
                    // Replaces the operation-derived list with the grouped list filtered to the
                    // query location. Returning here skips the deprecated-single-parameter
                    // handling, so Parameter and IsNullable stay unset.
                    result.RequiredParameters(parametersResult.GetGroupedParameters().Where(p => p.GetValidator() == ParameterLocation.Query).ToList());
                    return result;
                }
            }

            // A lone query parameter is exposed as Parameter only when it is deprecated.
            if (result.RequiredParameters().Count == 1 && !IsPropertyIncluded(result.RequiredParameters()[0]))
            {
                // Example: one query parameter flagged deprecated gives IsNullable true and
                // Parameter set to it; two query parameters, or one that is not deprecated, leave
                // both unset.
                result.IsNullable(true);
                result.Parameter = result.RequiredParameters()[0];
            }

            return result;
        }

        /// <summary>
        /// Gets the operation parameters of the query location
        /// </summary>
        public List<ParameterModel> GetProperties(OperationModel operation)
        {
            // A null parameter list yields an empty list instead of throwing, which leads
            // AnalyzeType to its empty-group early return.
            if (operation?.GetParameters() is null) { return new List<ParameterModel>(); }
            return operation.GetParameters().Where(p => p.GetValidator() == ParameterLocation.Query).ToList();
        }

        /// <summary>
        /// Gets the operation parameters of the header location
        /// </summary>
        public List<ParameterModel> GetPropertiesInContext(OperationModel operation, AngularOptions options)
        {
            // Same null handling as GetProperties, but keeps header-location parameters.
            if (operation?.GetParameters() is null) { return new List<ParameterModel>(); }
            return operation.GetParameters().Where(p => p.GetValidator() == ParameterLocation.Header).ToList();
        }

        /// <summary>
        /// Determines whether or not the given parameter is included, i.e. not deprecated
        /// </summary>
        public bool IsPropertyIncluded(ParameterModel parameter)
        {
            // A null parameter counts as included, so it is never treated as deprecated.
            if (parameter == null) { return true; }
            return !parameter.GetIsDeprecated();
        }

        #endregion ParameterHandling
    }

    /// <summary>
    /// Builds the signature parameters of an operation
    /// </summary>
    internal class OperationSignatureBuilder : ITypeResolver
    {
        private readonly INamingService _namingService;

        public OperationSignatureBuilder(INamingService namingService)
        {
            _namingService = namingService ?? throw new ArgumentNullException(nameof(namingService));
        }

        #region Signature

        /// <summary>
        /// Gets the input string that goes in parenthesis in the controller definition (signature)
        /// </summary>
        public (string, Action<IValueWriter>?, OperationParameters) ResolveTypeName(OperationModel operation, AngularOptions options)
        {
            if (operation is null) { throw new ArgumentNullException(nameof(operation)); }
            if (options is null) { throw new ArgumentNullException(nameof(options)); }

            OperationParameters parameterDescriptions = new OperationParameters();
            List<string> resultList = new List<string>();
            List<TypeBinding> localTypeParameters = new List<TypeBinding>();

            // With no parameters the signature is empty, the placeholder action is null, and
            // neither count is set.
            if (operation.GetParameters() is null || !operation.GetParameters().Any())
            {
                parameterDescriptions.SetName("");
                return ("", null, parameterDescriptions);
            }

            List<ParameterModel> parameters = operation.GetParameters().ToList();

            Action<IValueWriter>? addParameterTemplate = null;

            // The grouping threshold comes from IndentSize: a value of 0 or less disables
            // grouping, otherwise any operation with at least that many parameters is grouped.
            // Example: with IndentSize 3, parameters a and b give "a: number, b?: string", while
            // three parameters become a single "options: {...}" entry.
            if (options.IndentSize() > 0 && parameters.Count >= options.IndentSize())
            {
                // Then group required and optional parameters together in one:
                // 'input: { a: number, b?: string }'
                string inputType = GetInputParameterType(operation.GetName(), parameters, localTypeParameters);
                bool hasRequiredParameters = parameters.Any(p => p.GetIsRequired());
                // The options argument itself is marked optional ("options?: ...") only when none
                // of the parameters is required.
                string nullmarker2 = hasRequiredParameters ? "" : "?";
                resultList.Add("options" + nullmarker2 + ": " + inputType);

                if (hasRequiredParameters)
                {
                    // The grouped signature has exactly one entry, counted as required here
                    // (RequiredCount 1, OptionalCount 0) or as optional in the other branch.
                    parameterDescriptions.SetRequiredCount(1);
                    parameterDescriptions.SetOptionalCount(0);
                }
                else
                {
                    parameterDescriptions.SetRequiredCount(0);
                    parameterDescriptions.SetOptionalCount(1);
                }

                parameterDescriptions.SetIsGrouped(true);
                parameterDescriptions.InputType = inputType;
                // Stores the original parameter models so AnalyzeType can pick the query
                // parameters out of the grouped object.
                parameterDescriptions.SetGroupedParameters(parameters);
            }
            else
            {
                // Else just use parameters normally
                List<ParameterModel> elementsRequired = parameters.Where(p => p.GetIsRequired()).ToList();
                // Required parameters are emitted before optional ones whatever their order in the
                // operation, so an optional parameter never precedes a required one in the
                // signature.
                List<ParameterModel> elementsOptional = parameters.Where(p => !p.GetIsRequired()).ToList();

                string typeString;
                foreach (ParameterModel param in elementsRequired)
                {
                    // Naming defaults are applied before GetParameterString reads Placeholder and
                    // Label.
                    ParameterNamer.ApplyNamingDefaults(param, _namingService);

                    typeString = GetParameterString(param, false, localTypeParameters);
                    resultList.Add(typeString);
                    // Counts track the emitted entries one to one, unlike the grouped branch where
                    // the whole object counts as one.
                    parameterDescriptions.SetRequiredCount(parameterDescriptions.GetRequiredCount() + 1);
                }

                foreach (ParameterModel param in elementsOptional)
                {
                    ParameterNamer.ApplyNamingDefaults(param, _namingService);

                    typeString = GetParameterString(param, true, localTypeParameters);
                    resultList.Add(typeString);
                    parameterDescriptions.SetOptionalCount(parameterDescriptions.GetOptionalCount() + 1);
                }
            }

            // Detection is textual and covers both branches: any parameter whose type name
            // contains " | " marks the signature as having union parameters.
            parameterDescriptions.SetHasUnionParameters(operation.GetParameters().Any(p => p.GetValueType() != null && p.GetValueType().Name.Contains(" | ")));
            parameterDescriptions.SetName(string.Join(", ", resultList));
            // localTypeParameters was filled as a side effect of building each type string, so it
            // holds one binding per templated parameter entry.
            parameterDescriptions.SetParameters(localTypeParameters);

            if (localTypeParameters.Any())
            {
                // The action captures localTypeParameters and runs later, once the caller has a
                // writer; it stays null when no parameter used a templated type.
                addParameterTemplate = (IValueWriter generator) =>
                {
                    foreach (TypeBinding localTypeParameter in localTypeParameters)
                    {
                        // Each binding adds at most one placeholder, chosen in the order template
                        // type, interface type, system type; a binding with none of the three adds
                        // nothing.
                        if (localTypeParameter.GetTemplateType() != null)
                        {
                            generator.AddPlaceholder(localTypeParameter.PlaceholderName, localTypeParameter.GetTemplateType());
                        }
                        else if (localTypeParameter.GetInterfaceType() != null)
                        {
                            generator.AddPlaceholder(localTypeParameter.PlaceholderName, localTypeParameter.GetInterfaceType());
                        }
                        else if (localTypeParameter.GetSystemType() != null)
                        {
                            generator.AddPlaceholder(localTypeParameter.PlaceholderName, localTypeParameter.GetSystemType());
                        }
                    }
                };
            }

            return (parameterDescriptions.GetName(), addParameterTemplate, parameterDescriptions);
        }

        private string GetInputParameterType(string operationId, List<ParameterModel> parameters, List<TypeBinding> localTypeParameters)
        {
            _ = ToCamelCase(operationId) + "Options";
            List<string> parameterStrings = new List<string>();

            foreach (ParameterModel param in parameters)
            {
                ParameterNamer.ApplyNamingDefaults(param, _namingService);

                // The grouped object uses Hint as the property name, whereas the flat signature
                // uses Placeholder or Label.
                string pName = param.Hint;
                string paramString = param.GetIsRequired() ? "" : "?";
                string paramType = GetParameterTypeString(param, localTypeParameters);
                parameterStrings.Add("  " + pName + paramString + ": " + paramType + ";");
            }

            // Entries are trimmed and joined with spaces, so a (required, number) and b (optional,
            // string) give "{ a: number; b?: string; }".
            return "{ " + string.Join(" ", parameterStrings.Select(p => p.Trim())) + " }";
        }

        private string GetParameterString(ParameterModel param, bool isOptional, List<TypeBinding> localTypeParameters)
        {
            // A null or empty Placeholder falls back to Label.
            string pName = !string.IsNullOrEmpty(param.Placeholder) ? param.Placeholder : param.Label;
            string nullMarker = isOptional ? "?" : "";
            string paramType = GetParameterTypeString(param, localTypeParameters);
            return pName + nullMarker + ": " + paramType;
        }

        private string GetParameterTypeString(ParameterModel param, List<TypeBinding> localTypeParameters)
        {
            // A parameter without a value type stops the whole signature build with an exception
            // rather than emitting an untyped entry.
            if (param.GetValueType() is null)
            {
                throw new InvalidOperationException($"Parameter '{param.Label}' has no ParameterType. Converters must create ITemplateType for all parameters.");
            }

            string paramName = !string.IsNullOrEmpty(param.Placeholder) ? param.Placeholder : param.Label;
            string payload = param.GetValueType().Name;

            // Templated types are replaced by a local type
            if (!payload.Contains("$"))
            {
                // Type names without "$" are emitted unchanged and record no binding.
                return payload;
            }

            // Example: a parameter with Placeholder "id" whose type name contains "$" is written
            // as "$paramidType", and a binding from that name to its value type is recorded for
            // the placeholder action.
            string typeName = "$param" + paramName + "Type";
            localTypeParameters.Add(new TypeBinding(typeName, param.GetValueType()));

            return typeName;
        }

        private string ToCamelCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Splits on hyphens, underscores and spaces, dropping empty parts, then uppercases
            // each part's first letter and lowercases the rest. For example, "get-user_by id"
            // becomes "GetUserById"; null or empty input is returned unchanged.
            string[] splitValue = value.Split(new char[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("", splitValue.Select(s => char.ToUpperInvariant(s[0]) + (s.Length > 1 ? s.Substring(1).ToLowerInvariant() : "")));
        }

        /// <summary>
        /// Registers the signature parameters of the operation on the contract
        /// </summary>
        public (ExtensionResult, OperationParameters) ResolveContractType(TypeDefinition contract, OperationModel operation, AngularOptions options)
        {
            (string typeName, Action<IValueWriter>? configure, OperationParameters parameterDescriptions) = ResolveTypeName(operation, options);

            ((ITypeRegistry<TypeDefinition>)contract).Build(root => root.Configure(typeName, writer => configure?.Invoke(writer)), out ExtensionResult result);

            // result is the ExtensionResult written by Build after it configures typeName on the
            // registry root, invoking the placeholder action only when one exists. Casting
            // contract to ITypeRegistry<TypeDefinition> throws if it does not implement that
            // interface.
            return (result, parameterDescriptions);
        }

        #endregion Signature
    }
}
