using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Abstractions;
using App.Bootstrap;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace App.Codegen;

/// <summary>
/// React-specific client generator for React TanStack Query integration
/// </summary>
internal class ReactClientGenerator : ClientGeneratorBase
{
    private readonly ISignatureGenerator signatureGenerator;
    private readonly IHttpCallGenerator httpCallGenerator;
    private readonly IImportManager importManager;
    private readonly INameGenerator methodNamingService;
    private readonly IServiceNaming metadataProvider;
    private readonly IDocumentationGenerator documentationGenerator;
    private readonly ITypeResolver parameterOrganizer;
    private readonly IHttpUtilsGenerator httpUtilsGenerator;
    private readonly IApiConfigGenerator apiConfigGenerator;

    public ReactClientGenerator(
        ISignatureGenerator signatureGenerator,
        IHttpCallGenerator httpCallGenerator,
        IImportManager importManager,
        INameGenerator methodNamingService,
        IServiceNaming metadataProvider,
        IDocumentationGenerator documentationGenerator,
        ITypeResolver parameterOrganizer,
        IHttpUtilsGenerator httpUtilsGenerator,
        IApiConfigGenerator apiConfigGenerator)
    {
        this.signatureGenerator = signatureGenerator ?? throw new ArgumentNullException(nameof(signatureGenerator));
        this.httpCallGenerator = httpCallGenerator ?? throw new ArgumentNullException(nameof(httpCallGenerator));
        this.importManager = importManager ?? throw new ArgumentNullException(nameof(importManager));
        this.methodNamingService = methodNamingService ?? throw new ArgumentNullException(nameof(methodNamingService));
        this.metadataProvider = metadataProvider ?? throw new ArgumentNullException(nameof(metadataProvider));
        this.documentationGenerator = documentationGenerator ?? throw new ArgumentNullException(nameof(documentationGenerator));
        this.parameterOrganizer = parameterOrganizer ?? throw new ArgumentNullException(nameof(parameterOrganizer));
        this.httpUtilsGenerator = httpUtilsGenerator ?? throw new ArgumentNullException(nameof(httpUtilsGenerator));
        this.apiConfigGenerator = apiConfigGenerator ?? throw new ArgumentNullException(nameof(apiConfigGenerator));
    }

    /// <summary>
    /// Generates a client implementation for React TanStack Query integration
    /// </summary>
    /// <param name="definition">The source definition to output to</param>
    /// <param name="pathGroups">Dictionary of logical group names (e.g. tag names) to lists of endpoints</param>
    /// <param name="options">The options to use for the generation</param>
    /// <param name="metadata">The template context</param>
    public void Generate(
        TypeDefinition definition,
        Dictionary<string, List<OperationModel>> pathGroups,
        ApiSettings options,
        ITemplateAware metadata)
    {
        if (definition == null)
            throw new ArgumentNullException(nameof(definition));

        // A null or empty group map returns before any configuration or imports are built, so no
        // file is added.
        if (pathGroups == null || !pathGroups.Any())
            return;

        // Determine the API configuration and which return types are used for conditional generation
        var reactOptions = apiConfigGenerator.CreateApiConfig(definition, options);
        // Usage is gathered across every group, so all generated modules share one HTTP utility
        // import block.
        var contentTypeUsage = CollectContentTypeUsage(pathGroups, options);
        var httpUtilsImports = httpUtilsGenerator.CreateHttpUtils(definition, options, reactOptions, contentTypeUsage);

        // Apply naming to the parameters of all endpoints
        var parameterNamer = new ParameterNamer(new NamingService());
        // Header naming runs over every group before any module is written, so all modules see the
        // named parameters.
        foreach (var group in pathGroups.Values)
        {
            foreach (var endpoint in group)
            {
                if (endpoint.GetParameters() != null)
                {
                    foreach (var parameter in endpoint.GetParameters())
                    {
                        parameterNamer.ApplyNaming(parameter);
                    }
                }
            }
        }

        foreach (var pair in pathGroups)
        {
            var pathGroup = pair.Key;
            var groupEndpoints = pair.Value;
            var serviceName = methodNamingService.GenerateName(pathGroup, options);

            GenerateReactModule(
                definition: definition,
                serviceName: serviceName,
                groupName: pathGroup,
                operations: groupEndpoints,
                options: options,
                metadata: metadata,
                httpUtils: httpUtilsImports);
        }
    }

    /// <summary>
    /// Generates a complete React module with TanStack Query hooks
    /// </summary>
    private void GenerateReactModule(
        TypeDefinition definition,
        string serviceName,
        string groupName,
        List<OperationModel> operations,
        ApiSettings options,
        ITemplateAware metadata,
        TypeDescriptor httpUtils)
    {
        // Strips a trailing "Service" (7 characters): "PetService" gives "petApi", and "Service"
        // alone gives "api". Must stay in step with the copy in GenerateReactCode, because the
        // hooks call methods on this name.
        var apiGroupName = serviceName.EndsWith("Service") ? serviceName.Substring(0, serviceName.Length - 7) : serviceName;
        var apiName = string.IsNullOrEmpty(apiGroupName) ? "api" : char.ToLowerInvariant(apiGroupName[0]) + apiGroupName.Substring(1) + "Api";

        definition.AddCustomFile(apiName, file =>
        {
            file.Configure(apiName, null, null).Configure(code =>
            {
                GenerateReactCode(code, serviceName, groupName, operations, options, metadata, httpUtils);
            });
        }, out _);
    }

    /// <summary>
    /// Generates the React code with TanStack Query hooks and base functions
    /// </summary>
    private void GenerateReactCode(
        IEmitArgs code,
        string serviceName,
        string groupName,
        List<OperationModel> operations,
        ApiSettings options,
        ITemplateAware metadata,
        TypeDescriptor httpUtils)
    {
        code.Add(httpUtils);

        // Import only the TanStack Query functions that are used
        if (options.Enabled)
        {
            // An operation with no HTTP method counts as GET, compared case-insensitively. The
            // hook loop uses the same rule, so each hook finds its import. An empty group imports
            // nothing.
            var hasQueries = operations.Any(op => (op.GetHttpMethod()?.ToUpperInvariant() ?? "GET") == "GET");
            var hasMutations = operations.Any(op => (op.GetHttpMethod()?.ToUpperInvariant() ?? "GET") != "GET");

            if (hasQueries && hasMutations)
            {
                code.Add($"import {{ useQuery, useMutation }} from '@tanstack/react-query';");
            }
            else if (hasQueries)
            {
                code.Add($"import {{ useQuery }} from '@tanstack/react-query';");
            }
            else if (hasMutations)
            {
                code.Add($"import {{ useMutation }} from '@tanstack/react-query';");
            }
        }

        // Duplicate import lines from different operations are written once.
        var uniqueImports = operations.Select(op => op.GetPayloadItems()).Where(imports => imports != null).SelectMany(imports => imports!).Distinct().ToList();
        if (uniqueImports.Any())
        {
            foreach (var import in uniqueImports)
            {
                code.Add(import);
            }
        }

        // Same derivation as in GenerateReactModule; the hook calls below refer to this name.
        var apiGroupName = serviceName.EndsWith("Service") ? serviceName.Substring(0, serviceName.Length - 7) : serviceName;
        var apiName = string.IsNullOrEmpty(apiGroupName) ? "api" : char.ToLowerInvariant(apiGroupName[0]) + apiGroupName.Substring(1) + "Api";

        // Generate base functions object with method signature and http call
        code.Add("export const $EvteNia.CustomFile.TypeName = {");

        // First, generate all method names in the group to pass to context
        var groupMethodNames = new Dictionary<OperationModel, string>();
        // All names are reserved in a first pass, ignoring case, so later names cannot clash. The
        // hooks reuse the same map, so the base functions and their hooks share names.
        var allMethodNamesInGroup = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var metadataItem in operations)
        {
            var methodName = methodNamingService.GenerateUniqueName(metadataItem, allMethodNamesInGroup, groupName, operations, options);
            groupMethodNames[metadataItem] = methodName;
            allMethodNamesInGroup.Add(methodName);
        }

        for (int i = 0; i < operations.Count; i++)
        {
            var metadataItem = operations[i];
            var isLast = i == operations.Count - 1;

            // Get the method name from our pre-generated dictionary
            var methodName = groupMethodNames[metadataItem];

            // Get the method signature, the additional type writer and the resolved parameters
            var (methodSignature, extraWriter, resolvedParameters) = parameterOrganizer.ResolveTypeName(metadataItem, options);

            // Generate method documentation
            var methodDocumentation = documentationGenerator.BuildOperationComment(metadataItem, options, resolvedParameters);

            // Generate method signature
            var methodCode = signatureGenerator.BuildMethodSignature(metadataItem, options);

            // Extract return type from method signature code if available
            string returnType = "Promise<void>";
            // The return type is the text after the last colon, e.g. "(id: number): Promise<Pet>"
            // gives "Promise<Pet>". With no colon it stays "Promise<void>".
            var colonIndex = methodCode.LastIndexOf(':');
            if (colonIndex >= 0)
            {
                returnType = methodCode.Substring(colonIndex + 1).Trim();
            }

            // Generate HTTP call
            var httpCallCode = httpCallGenerator.BuildOperationCall(metadataItem, options, resolvedParameters);

            // Indent the HTTP call code
            var indentedHttpCall = string.Join("\n", httpCallCode.Split('\n').Select(line => "    " + line));

            // Documentation is written only when it has visible text. It gets the same bindings as
            // the method, so placeholders in it resolve too.
            if (!string.IsNullOrWhiteSpace(methodDocumentation))
            {
                // Indent the documentation with proper spacing
                var indentedJsDoc = string.Join("\n", methodDocumentation.Split('\n').Select(line => "  " + line));
                code.Add(indentedJsDoc, builder =>
                {
                    extraWriter?.Invoke(builder);
                    // The first type found wins, in this order: template, interface, then system
                    // type.
                    if (metadataItem.GetReturnType()?.GetTemplateType() != null)
                    {
                        builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetTemplateType());
                        return;
                    }
                    if (metadataItem.GetReturnType()?.GetInterfaceType() != null)
                    {
                        builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetInterfaceType());
                        return;
                    }
                    if (metadataItem.GetReturnType()?.GetSystemType() != null)
                    {
                        builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetSystemType());
                    }
                });
            }

            var methodBuilder = new StringBuilder();

            methodBuilder.AppendLine($"  {methodName}: async ({methodSignature}): {returnType} => {{");

            // Split httpCallCode into lines and append with proper indentation
            var httpCallLines = indentedHttpCall.TrimEnd().Split('\n');
            foreach (var line in httpCallLines)
            {
                methodBuilder.AppendLine(line);
            }

            // Every member except the last gets a comma, so the object literal never ends with a
            // trailing comma.
            methodBuilder.Append($"  }}{(isLast ? "" : ",")}");
            if (!isLast)
            {
                methodBuilder.AppendLine(); // Line break after the comma (but no indentation)
            }

            code.Add(methodBuilder.ToString().TrimEnd(), builder =>
            {
                extraWriter?.Invoke(builder);
                if (metadataItem.GetReturnType()?.GetTemplateType() != null)
                {
                    builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetTemplateType());
                    return;
                }
                if (metadataItem.GetReturnType()?.GetInterfaceType() != null)
                {
                    builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetInterfaceType());
                    return;
                }
                if (metadataItem.GetReturnType()?.GetSystemType() != null)
                {
                    builder.AddPlaceholder("$returnType", metadataItem.GetReturnType().GetSystemType());
                }
            });
        }

        code.Add("};");

        // Generate TanStack Query hooks if enabled
        if (options.Enabled)
        {
            GenerateTanStackQueryHooks(code, operations, groupMethodNames, apiName, options);
        }
    }

    /// <summary>
    /// Generates TanStack Query hooks with proper configuration
    /// </summary>
    private void GenerateTanStackQueryHooks(
        IEmitArgs code,
        List<OperationModel> operations,
        Dictionary<OperationModel, string> groupMethodNames,
        string apiName,
        ApiSettings options)
    {
        code.Add("// TanStack Query Hooks");

        foreach (var metadataItem in operations)
        {
            var methodName = groupMethodNames[metadataItem];
            // Must use the same GET rule as the import selection, or a hook would use an
            // unimported function.
            bool isGetMethod = (metadataItem.GetHttpMethod()?.ToUpperInvariant() ?? "GET") == "GET";

            // Use "Mutation" suffix for non-GET operations
            var hookSuffix = isGetMethod ? "" : "Mutation";
            // Only the first letter is raised: GET "getPet" gives "useGetPet", and POST
            // "createPet" gives "useCreatePetMutation".
            var hookName = $"use{PascalCase(methodName)}{hookSuffix}";

            // Check if we need to use an options object for mutations with multiple operation parameters
            var operationParameterCount = metadataItem.GetParameters()?.Count ?? 0;
            // Only header parameters are counted here.
            var needsParameterIgnoring = !isGetMethod && operationParameterCount >= 2;

            // For mutations with 2+ operation params, copy the options with an options object threshold of 2
            var hookCallingOptions = needsParameterIgnoring ?
                new ApiSettings
                {
                    MethodNameResolver = options.MethodNameResolver,
                    ReturnTypeWrapper = options.ReturnTypeWrapper,
                    ClientSuffix = options.ClientSuffix,
                    EnvironmentVariableName = options.EnvironmentVariableName,
                    Enabled = options.Enabled
                } : options;
            if (needsParameterIgnoring)
            {
                hookCallingOptions.IndentSize(2);
                hookCallingOptions.UseAuthentication(options.UseAuthentication());
                hookCallingOptions.EmitDocComments(options.EmitDocComments());
            }

            // Generate parameters for the hook definition
            var (hookMethodSignature, hookExtraWriter, hookParameters) = parameterOrganizer.ResolveTypeName(metadataItem, hookCallingOptions);

            // Generate parameters for function calls with the original options
            var (hookOriginalSignature, _, hookOriginalParameters) = parameterOrganizer.ResolveTypeName(metadataItem, options);

            // Generate list for passing parameters
            var parameterList = GenerateFunctionParameterList(hookOriginalSignature, hookOriginalParameters);

            if (isGetMethod)
            {
                // Query hook for GET methods
                var code2 = new StringBuilder();
                code2.AppendLine($"export function {hookName}({hookMethodSignature}) {{");
                code2.AppendLine($"  return useQuery({{");
                // The method name comes first and the arguments follow, so different arguments
                // give separate cache entries.
                code2.AppendLine($"    queryKey: ['{methodName}', {parameterList}],");
                code2.AppendLine($"    queryFn: () => {apiName}.{methodName}({parameterList}),");
                code2.AppendLine($"  }});");
                code2.Append($"}}");

                code.Add(code2.ToString(), builder => hookExtraWriter?.Invoke(builder));
            }
            else
            {
                // Mutation hook for non-GET methods
                var codeBuilder = new StringBuilder();
                // A mutation hook takes no arguments. The variables come through mutationFn when
                // mutate is called.
                codeBuilder.AppendLine($"export function {hookName}() {{");
                codeBuilder.AppendLine($"  return useMutation({{");

                // Check if we should use destructured parameters
                if (hookParameters.GetIsGrouped() && !hookOriginalParameters.GetIsGrouped())
                {
                    // Create destructured version for Hook call calling
                    var destructuredCalling = parameterList;
                    // Example: hook signature "options: { id: number, name: string }" with list
                    // "id, name" gives "({ id, name }: { id: number, name: string }) =>
                    // petApi.updatePet(id, name)".
                    var paramStart = hookMethodSignature.IndexOf('{');
                    var paramEnd = hookMethodSignature.LastIndexOf('}') + 1;
                    var paramDef = hookMethodSignature.Substring(paramStart, paramEnd - paramStart); // Gets { id, name, carrierGuid }
                    codeBuilder.AppendLine($"    mutationFn: ({{ {destructuredCalling} }}: {paramDef}) => {apiName}.{methodName}({parameterList}),");
                }
                else
                {
                    codeBuilder.AppendLine($"    mutationFn: ({hookMethodSignature}) => {apiName}.{methodName}({parameterList}),");
                }

                codeBuilder.AppendLine($"  }});");
                codeBuilder.Append($"}}");

                code.Add(codeBuilder.ToString(), builder => hookExtraWriter?.Invoke(builder));
            }
        }
    }

    /// <summary>
    /// Generates function parameter list (without types) for queryKey
    /// </summary>
    private string GenerateFunctionParameterList(string signature, OperationParameters originalParameters)
    {
        // For options-only mode, never try to parse destructured parameters
        if (originalParameters.GetIsGrouped())
        {
            // In this mode the base function takes a single object, so its name is the only
            // argument.
            return "options";
        }

        if (string.IsNullOrEmpty(signature))
        {
            return "";
        }

        // Extract just parameter names from the signature (remove types and default values)
        var parameterList = new List<string>();
        // Example: "id: number, name?: string" gives "id, name". Parts with no colon, or starting
        // with one, are skipped.
        var parts = signature.Split(',');

        foreach (var part in parts)
        {
            var trimmed = part.Trim();
            if (!string.IsNullOrEmpty(trimmed))
            {
                // Extract parameter name (before the colon)
                var colonIndex = trimmed.IndexOf(':');
                if (colonIndex > 0)
                {
                    var paramName = trimmed.Substring(0, colonIndex).Trim();
                    // Remove optional marker (?)
                    paramName = paramName.TrimEnd('?');
                    parameterList.Add(paramName);
                }
            }
        }

        return string.Join(", ", parameterList);
    }

    /// <summary>
    /// Convert first character to uppercase PascalCase
    /// </summary>
    private string PascalCase(string input)
    {
        // Null and empty input are returned unchanged. Only the first character changes.
        if (string.IsNullOrEmpty(input))
            return input;
        return char.ToUpperInvariant(input[0]) + input.Substring(1);
    }

    /// <summary>
    /// Collects information about what return types and date transformations are used across all endpoints
    /// </summary>
    private OutputFlags CollectContentTypeUsage(Dictionary<string, List<OperationModel>> pathGroups, ApiSettings options)
    {
        var usage = new OutputFlags();

        // Analyze each endpoint
        foreach (var group in pathGroups.Values)
        {
            foreach (var endpoint in group)
            {
                // Check for date paths when response date transformation is enabled
                if (options.GenerateComments() && endpoint.GetOptions().TryGetValue("DatePaths", out var datePathsValue))
                {
                    if (datePathsValue is List<string> datePaths && datePaths.Count > 0)
                    {
                        usage.IncludeTests(true);
                    }
                }

                // Check for void return type
                if (endpoint.GetReturnType() == null)
                {
                    usage.IncludeClients(true);
                }
                else
                {
                    var typeName = endpoint.GetReturnType().TypeName;

                    // Check for Blob response
                    if (typeName == "Blob" || typeName == "File" || typeName == "ArrayBuffer")
                    {
                        usage.IncludeServices(true);
                    }
                    // Check for object types
                    else if (endpoint.GetReturnType().GetTemplateType() != null
                        || endpoint.GetReturnType().GetInterfaceType() != null
                        || endpoint.GetReturnType().GetSystemType() != null)
                    {
                        usage.IncludeModels(true);
                    }
                    // Check for void return type
                    else if (typeName == "void")
                    {
                        usage.IncludeClients(true);
                    }
                    else
                    {
                        usage.IncludeModels(true);
                    }

                    // Early exit if we've found all types
                    if (usage.IncludeModels() && usage.IncludeClients() && usage.IncludeServices() && usage.IncludeTests())
                    {
                        return usage;
                    }
                }
            }
        }

        return usage;
    }
}
