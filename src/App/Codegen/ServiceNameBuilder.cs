/*
 * Derives Angular-style service class names, file aliases and method names from service tags and
 * operations. It also summarizes a list of operations into a ServiceDescription. Tag naming runs
 * CleanServiceTag first, then a case conversion, then a suffix step. ProvideNameForTypes runs one
 * small predicate or collector per field over the same list. It stores the service name, a text
 * summary, the operation count, distinct tags, distinct uppercase HTTP verbs and several yes/no
 * flags through ServiceDescription setters.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.Bootstrap;

namespace App.Codegen;

internal class ServiceNameBuilder : IServiceNaming
{
    public string ProvideName(string serviceTag, AngularOptions config)
    {
        if (string.IsNullOrWhiteSpace(serviceTag))
            throw new System.ArgumentException("Service tag cannot be null or empty", "serviceTag");
        // Example: "User Accounts (Admin)" cleans to "UserAccountsAdmin". It stays unchanged in
        // ToPascalCase and becomes "UserAccountsAdminService".
        var cleanTag = CleanServiceTag(serviceTag);
        var className = ToPascalCase(cleanTag);
        return EnsureServiceSuffix(className);
    }

    public string ProvideAlias(string serviceTag, AngularOptions config)
    {
        if (string.IsNullOrWhiteSpace(serviceTag))
            throw new System.ArgumentException("Service tag cannot be null or empty", "serviceTag");
        var cleanTag = CleanServiceTag(serviceTag);
        // Example: "UserAccountsAdmin" becomes "user-accounts-admin" and then
        // "user-accounts-admin.service".
        var kebabCase = ToKebabCase(cleanTag);
        return EnsureServiceFileExtension(kebabCase);
    }

    public string ProvideNameForType(OperationModel operation, AngularOptions config)
    {
        if (operation == null)
            throw new System.ArgumentNullException("operation");
        // An unnamed operation gets a name built from its HTTP method and the last '/' segment of
        // GetAccept.
        if (string.IsNullOrWhiteSpace(operation.GetName()))
            return GetFallbackMethodName(operation);
        // Any non-null BaseUrlVariable value keeps the raw id. This check only tests for null and
        // never reads the value itself.
        if (config?.BaseUrlVariable() != null)
            return operation.GetName();
        // Example: "get_user_by_id" splits on '_' into words, giving "GetUserById" and then
        // "getUserById".
        var methodName = ToCamelCase(operation.GetName());
        // Example: "2fa-check" becomes "2faCheck" and then "_2faCheck".
        if (!string.IsNullOrEmpty(methodName) && char.IsDigit(methodName[0]))
            methodName = "_" + methodName;
        return methodName;
    }

    public ServiceDescription ProvideNameForTypes(IEnumerable<OperationModel> operations)
    {
        if (operations == null)
            throw new System.ArgumentNullException("operations");
        // Materialized once because every helper below enumerates the list again.
        var operationList = System.Linq.Enumerable.ToList(operations);
        // An empty list yields only fixed placeholder text in two fields; no other setter is
        // called.
        if (System.Linq.Enumerable.Any(operationList) == false)
        {
            var empty = new ServiceDescription();
            empty.SetRootNamespace("Empty");
            empty.SetOutputFolder("Service with no operations");
            return empty;
        }
        // Only the first operation's service name becomes the root namespace, even when
        // CollectTags finds several.
        var firstTag = System.Linq.Enumerable.First(operationList).GetServiceName() ?? "Unknown";
        var description = new ServiceDescription();
        description.SetRootNamespace(firstTag);
        description.SetOutputFolder(GenerateSampleDescription(operationList));
        // SetIndentSize receives the number of operations.
        description.SetIndentSize(operationList.Count);
        description.SetEmitComments(RequiresTypeScriptFile(operationList));
        description.SetSortMembers(NeedsHttpOptions(operationList));
        description.SetExcludedNames(CollectTags(operationList));
        description.SetUseStrictMode(NeedsAuthentication(operationList));
        description.SetIncludedNames(CollectHttpMethods(operationList));
        description.SetExportDefault(AnyFileUploads(operationList));
        description.SetEmitDeclarations(AnyRequestBodyUnions(operationList));
        return description;
    }

    private string CleanServiceTag(string serviceTag)
    {
        var cleaned = serviceTag.Trim();
        // Parentheses are handled only when both characters appear. The text inside the first pair
        // is joined with a hyphen, which the final Replace removes, and anything after the closing
        // parenthesis is dropped.
        if (System.Linq.Enumerable.Contains(cleaned, '(') && System.Linq.Enumerable.Contains(cleaned, ')'))
        {
            var openParen = cleaned.IndexOf('(');
            var closeParen = cleaned.IndexOf(')');
            // A tag that starts with '(' or has ')' before '(' goes to the else branch, which only
            // deletes the parenthesis characters, so "(Admin)" becomes "Admin".
            if (openParen > 0 && closeParen > openParen)
            {
                var beforeParen = cleaned.Substring(0, openParen);
                var inParen = cleaned.Substring(openParen + 1, closeParen - openParen - 1);
                if (!string.IsNullOrWhiteSpace(inParen))
                    cleaned = beforeParen + "-" + inParen;
                else
                    cleaned = beforeParen;
            }
            else
                cleaned = cleaned.Replace("(", "").Replace(")", "");
        }

        // Because separators are removed here, ToPascalCase on this path only upper-cases the
        // first letter and keeps the rest as given.
        return cleaned.Replace("-", "")
            .Replace("_", "")
            .Replace(" ", "");
    }

    private string ToPascalCase(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;
        if (System.Linq.Enumerable.Contains(input, '-') || System.Linq.Enumerable.Contains(input, '_') ||
            System.Linq.Enumerable.Contains(input, ' '))
        {
            // With separators, each word is capitalized and the rest of it lowercased. Without
            // separators only the first character changes, so "myAPI" becomes "MyAPI".
            var words = input.Split(new[] { '-', '_', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            return string.Join("",
                System.Linq.Enumerable.Select(words, word =>
                char.ToUpperInvariant(word[0]) + (word.Length > 1 ? word.Substring(1).ToLowerInvariant() : "")));
        }

        return char.ToUpperInvariant(input[0]) + (input.Length > 1 ? input.Substring(1) : "");
    }

    private string ToCamelCase(string input)
    {
        var pascal = ToPascalCase(input);
        if (string.IsNullOrEmpty(pascal))
            return pascal;
        return char.ToLowerInvariant(pascal[0]) + (pascal.Length > 1 ? pascal.Substring(1) : "");
    }

    private string ToKebabCase(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;
        var result = "";
        for (var i = 0; i < input.Length; i++)
        {
            var c = input[i];
            // i > 0 keeps a leading capital from producing a leading hyphen. Each later capital
            // gets its own hyphen, so "APIKey" becomes "a-p-i-key".
            if (char.IsUpper(c) && i > 0)
                result += "-";
            result += char.ToLowerInvariant(c);
        }

        return result;
    }

    private string EnsureServiceSuffix(string className)
    {
        // The check ignores case, so "Userservice" keeps its ending and gets no second suffix.
        if (!className.EndsWith("Service", System.StringComparison.OrdinalIgnoreCase))
            return className + "Service";
        return className;
    }

    private string EnsureServiceFileExtension(string fileName)
    {
        if (!fileName.EndsWith(".service", System.StringComparison.OrdinalIgnoreCase))
            return fileName + ".service";
        return fileName;
    }

    private string GetFallbackMethodName(OperationModel operation)
    {
        // Example: method "GET" with "/users/{id}" splits into "users" and "{id}". The braces are
        // stripped, giving "getId". A null method gives "request", and no path parts give
        // "getResource".
        var method = operation.GetHttpMethod()?.ToLowerInvariant() ?? "request";
        var pathParts = operation.GetAccept()?.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        if (pathParts.Length > 0)
        {
            var lastPart = System.Linq.Enumerable.Last(pathParts).Replace("{", "").Replace("}", "");
            return method + ToPascalCase(lastPart);
        }

        return method + "Resource";
    }

    private string GenerateSampleDescription(List<OperationModel> operations)
    {
        // Distinct counts a null HTTP method as one more verb.
        var uniqueMethods = System.Linq.Enumerable.Count(
            System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(operations, op => op.GetHttpMethod())));
        var firstTag = System.Linq.Enumerable.First(operations).GetServiceName() ?? "Unknown";
        return string.Format("Service for {0} operations with {1} methods using {2} HTTP verbs", firstTag, operations.Count,
            uniqueMethods);
    }

    private bool RequiresTypeScriptFile(List<OperationModel> operations)
    {
        return System.Linq.Enumerable.Any(operations, op => HasUnionTypes(op));
    }

    private bool HasUnionTypes(OperationModel operation)
    {
        // A union is recognized only by the literal text " | " with surrounding spaces, so "A|B"
        // does not count.
        if (System.Linq.Enumerable.Any(operation.GetParameters(), param => HasUnionTypeInParameter(param)))
            return true;
        if (HasUnionTypeInResponse(operation.GetReturnType()))
            return true;
        if (operation.Body != null && HasUnionTypeInRequestBody(operation.Body))
            return true;
        return false;
    }

    private bool HasUnionTypeInParameter(ParameterModel param)
    {
        if (param.GetValueType() == null)
            return false;
        var typeString = param.GetValueType().Name;
        return typeString.Contains(" | ");
    }

    private bool HasUnionTypeInResponse(ResponseModel response)
    {
        if (string.IsNullOrEmpty(response.TypeName))
            return false;
        // A response with an interface or system type counts as non-union whatever its TypeName
        // says.
        if (response.GetInterfaceType() != null)
            return false;
        if (response.GetSystemType() != null)
            return false;
        return response.TypeName.Contains(" | ");
    }

    private bool HasUnionTypeInRequestBody(PropertyModel requestBody)
    {
        if (string.IsNullOrEmpty(requestBody.Content))
            return false;
        return requestBody.Content.Contains(" | ");
    }

    private bool NeedsHttpOptions(List<OperationModel> operations)
    {
        // Two or more operations always set this flag. A single operation needs a header parameter
        // or a method other than exactly "GET". The comparison is case-sensitive, so "get" also
        // sets the flag.
        if (operations.Count > 1)
            return true;
        if (System.Linq.Enumerable.Any(operations, op => HasHeaderParameters(op)))
            return true;
        if (System.Linq.Enumerable.Any(operations, op => op.GetHttpMethod() != "GET"))
            return true;
        return false;
    }

    private bool HasHeaderParameters(OperationModel operation)
    {
        return System.Linq.Enumerable.Any(operation.GetParameters(), param => param.GetValidator() == ParameterLocation.Header);
    }

    private string[] CollectTags(List<OperationModel> operations)
    {
        // The default string comparer is case-sensitive, so tags that differ only in case stay
        // separate. HTTP methods, by contrast, are uppercased before Distinct.
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(
            System.Linq.Enumerable.Where(operations, op => !string.IsNullOrEmpty(op.GetServiceName())),
            op => op.GetServiceName())));
    }

    private bool NeedsAuthentication(List<OperationModel> operations)
    {
        return System.Linq.Enumerable.Any(operations, op => HasAuthParameters(op));
    }

    private string[] CollectHttpMethods(List<OperationModel> operations)
    {
        return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(
            System.Linq.Enumerable.Where(operations, op => !string.IsNullOrEmpty(op.GetHttpMethod())),
            op => op.GetHttpMethod().ToUpperInvariant())));
    }

    private bool AnyFileUploads(List<OperationModel> operations)
    {
        return System.Linq.Enumerable.Any(operations, op => HasFileParameters(op));
    }

    private bool AnyRequestBodyUnions(List<OperationModel> operations)
    {
        return System.Linq.Enumerable.Any(operations, op => HasRequestBodyUnion(op));
    }

    private bool HasAuthParameters(OperationModel operation)
    {
        return System.Linq.Enumerable.Any(operation.GetParameters(), param => HasAuthParameter(param));
    }

    private bool HasAuthParameter(ParameterModel param)
    {
        // Matching is by case-insensitive substring on header parameters only, so labels such as
        // "X-Auth-Token" or "Author" both count.
        return param.GetValidator() == ParameterLocation.Header &&
               (param.Label.IndexOf("authorization", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                param.Label.IndexOf("auth", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                param.Label.IndexOf("token", System.StringComparison.OrdinalIgnoreCase) >= 0);
    }

    private bool HasFileParameters(OperationModel operation)
    {
        return System.Linq.Enumerable.Any(operation.GetParameters(), param => HasFileProperty(param));
    }

    private bool HasFileProperty(ParameterModel param)
    {
        if (param.GetValueType() == null)
            return false;
        var type = param.GetValueType().Name;
        // The match is a case-insensitive substring, so "FileList", "blob" and also "Profile" all
        // count as uploads.
        return type.IndexOf("File", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
               type.IndexOf("Blob", System.StringComparison.OrdinalIgnoreCase) >= 0;
    }

    private bool HasRequestBodyUnion(OperationModel operation)
    {
        // Any non-empty body content sets this flag. Unlike HasUnionTypeInRequestBody, no " | " is
        // required.
        return operation.Body != null &&
               !string.IsNullOrEmpty(operation.Body.Content);
    }
}
