/*
 * Derives names for generated client code: method names from operation ids, and service class and
 * file names from tags. For a method, the operation id is split on '.', '_' and '-', and segments
 * up to one matching the service name are dropped. Each kept segment is cased, and the joined
 * result is camel-cased and filtered to identifier characters; an optional resolver in the options
 * may replace that default. Every method name then goes through a set the caller shares across
 * calls, which adds a numeric suffix on clashes and records the result. Class names are
 * Pascal-cased with a "Service" suffix, and file names are kebab-cased with a configurable suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App.Bootstrap;
using Abstractions;
using EvteNia.Http.Shared;

namespace App.Codegen
{
    internal class ServiceMethodNamer : INameGenerator
    {
        /// <summary>
        /// Every name returned is added to usedNames, so a caller sharing one set across a
        /// service's operations gets distinct method names. serviceOperations is read only when a
        /// resolver is set, so the resolver can see sibling operations beside the default name.
        /// </summary>
        public string GenerateUniqueName(OperationModel operation, HashSet<string> usedNames, string serviceName,
            IEnumerable<OperationModel> serviceOperations, AngularOptions options)
        {
            string defaultName = GenerateNameForNode(operation, serviceName, options);
            
            if (options.MethodNameResolver != null)
            {
                OperationInfoAdapter operationInfo = new OperationInfoAdapter(operation);
                HttpClientClass serviceInfo = new HttpClientClass(serviceName);
                List<OperationInfoAdapter> siblings = serviceOperations.Select(op => new OperationInfoAdapter(op)).ToList();
                MethodNameContext context = new MethodNameContext(operationInfo, serviceInfo, siblings, defaultName);
                string customName = options.MethodNameResolver(context);
                // A non-blank resolver result is used as given, without the camel-casing and
                // character filtering the default name gets; a blank or null result falls back to
                // the default.
                if (!string.IsNullOrWhiteSpace(customName))
                {
                    return EnsureUnique(customName, usedNames);
                }
            }
            
            return EnsureUnique(defaultName, usedNames);
        }
        
        /// <summary>
        /// Example: "UserService_GetById" with service "UserService" yields "GetById" from
        /// GenerateNameForText, then "getById" after camel-casing, which sanitizing leaves
        /// unchanged.
        /// </summary>
        public string GenerateNameForNode(OperationModel operation, string serviceName, AngularOptions options)
        {
            string actionName = GenerateNameForText(operation.GetName(), serviceName, options);
            string camelName = ToCamelCase(actionName);
            return SanitizeIdentifier(camelName);
        }
        
        public string GenerateNameForText(string operationId, string serviceName, AngularOptions options)
        {
            if (string.IsNullOrEmpty(operationId))
                return "execute";
            
            // Empty pieces from doubled or edge separators are dropped; an id made only of
            // separators leaves no segments and is returned as it is.
            string[] segments = operationId.Split(new[] { '.', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return operationId;
            }
            
            // Prefixes are lowercase with non-alphanumerics removed; "UsersController" gives
            // "userscontroller" and also "users", and a name ending in "service" adds its stripped
            // form the same way.
            List<string> servicePrefixes = new List<string>();
            if (!string.IsNullOrEmpty(serviceName))
            {
                string lowerService = serviceName.ToLowerInvariant();
                servicePrefixes.Add(Regex.Replace(lowerService, "[^a-z0-9]", ""));
                if (lowerService.EndsWith("service"))
                {
                    string withoutService = lowerService.Substring(0, lowerService.Length - 7);
                    servicePrefixes.Add(Regex.Replace(withoutService, "[^a-z0-9]", ""));
                }
                if (lowerService.EndsWith("controller"))
                {
                    string withoutController = lowerService.Substring(0, lowerService.Length - 10);
                    servicePrefixes.Add(Regex.Replace(withoutController, "[^a-z0-9]", ""));
                }
            }
            
            int startIndex = 0;
            if (servicePrefixes.Any())
            {
                // The scan stops at the first segment that equals a prefix or starts with a
                // non-empty one, and everything up to and including it is dropped. So
                // "api.users.list" with service "Users" keeps only the list segment, and a segment
                // that merely begins with a prefix, such as "usersAdmin", is dropped whole.
                for (int i = 0; i < segments.Length; i++)
                {
                    string normalized = Regex.Replace(segments[i].ToLowerInvariant(), "[^a-z0-9]", "");
                    if (servicePrefixes.Contains(normalized) || servicePrefixes.Any(prefix => !string.IsNullOrEmpty(prefix) && normalized.StartsWith(prefix)))
                    {
                        // When the match is the last segment nothing would remain, so all segments
                        // are kept.
                        if (i + 1 >= segments.Length)
                            break;
                        startIndex = i + 1;
                        break;
                    }
                }
            }
            
            string[] remaining = segments.Skip(startIndex).ToArray();
            if (remaining.Length == 0)
            {
                return segments[segments.Length - 1];
            }
            // Several remaining segments are each normalized and concatenated, so "get" and "all"
            // give "GetAll"; one-character segments stay as they are, so "get.x" gives "Getx".
            if (remaining.Length == 1)
            {
                return NormalizeSegment(remaining[0]);
            }
            
            string first = remaining[0];
            string result = NormalizeSegment(first);
            for (int j = 1; j < remaining.Length; j++)
            {
                string segment = remaining[j];
                if (segment.Length > 0)
                {
                    result += NormalizeSegment(segment);
                }
            }
            return result;
        }
        
        public string GenerateName(string tag, AngularOptions options)
        {
            string name = tag;
            // Only the first '(' and first ')' are used. With text before the '(' and the ')'
            // after it, the tag becomes head-inner and anything after the ')' is discarded, so
            // "Users (Admin)" becomes "Users -Admin". A tag that starts with '(', or has ')'
            // first, just loses its parentheses.
            if (name.Contains('(') && name.Contains(')'))
            {
                int open = name.IndexOf('(');
                int close = name.IndexOf(')');
                if (open > 0 && close > open)
                {
                    string head = name.Substring(0, open);
                    string inner = name.Substring(open + 1, close - open - 1);
                    if (!string.IsNullOrWhiteSpace(inner))
                    {
                        name = $"{head}-{inner}";
                    }
                    else
                    {
                        name = head;
                    }
                }
                else
                {
                    name = name.Replace("(", "").Replace(")", "");
                }
            }
            
            // "Users -Admin" becomes "UsersAdmin" and then "UsersAdminService"; the suffix is
            // added only when missing, and an empty tag yields "Service".
            string result = ToPascalCase(name);
            if (!result.EndsWith("Service"))
            {
                result = result + "Service";
            }
            // An identifier cannot start with a digit, so "2faService" becomes "_2faService".
            if (!string.IsNullOrEmpty(result) && char.IsDigit(result[0]))
            {
                result = "_" + result;
            }
            return result;
        }
        
        /// <summary>
        /// Gives the file base name, such as "user-admin.service". The tag is handled for
        /// parentheses the same way GenerateName handles it.
        /// </summary>
        public string BuildName(string tag, AngularOptions options)
        {
            string name = tag;
            if (name.Contains('(') && name.Contains(')'))
            {
                int open = name.IndexOf('(');
                int close = name.IndexOf(')');
                if (open > 0 && close > open)
                {
                    string head = name.Substring(0, open);
                    string inner = name.Substring(open + 1, close - open - 1);
                    if (!string.IsNullOrWhiteSpace(inner))
                    {
                        name = $"{head}-{inner}";
                    }
                    else
                    {
                        name = head;
                    }
                }
                else
                {
                    name = name.Replace("(", "").Replace(")", "");
                }
            }
            
            string kebabName = KebabCaseHelper.ToKebabCase(name);
            // A null options object or null ClientSuffix falls back to "service".
            string suffix = options?.ClientSuffix ?? "service";
            return kebabName + "." + suffix;
        }
        
        /// <summary>
        /// On a clash, counting starts at 2 and stops at the first free candidate, so with "get"
        /// and "get2" taken the result is "get3"; matching follows the set's own comparer.
        /// </summary>
        private string EnsureUnique(string name, HashSet<string> usedNames)
        {
            if (!usedNames.Contains(name))
            {
                usedNames.Add(name);
                return name;
            }
            
            int counter = 2;
            string candidate;
            do
            {
                candidate = $"{name}{counter}";
                counter++;
            }
            while (usedNames.Contains(candidate));
            
            usedNames.Add(candidate);
            return candidate;
        }
        
        private string SanitizeIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "execute";
            }
            
            // Only ASCII letters, digits and underscores survive, so only a leading digit needs
            // the underscore prefix, as in "2fa" becoming "_2fa"; input that filters to nothing
            // becomes "execute".
            string result = Regex.Replace(name, "[^a-zA-Z0-9_]", "");
            if (result.Length == 0)
            {
                return "execute";
            }
            if (!char.IsLetter(result[0]) && result[0] != '_')
            {
                result = "_" + result;
            }
            return result;
        }
        
        private string ToCamelCase(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            
            string[] parts = Regex.Split(value, "[^a-zA-Z0-9]+")
                .Where(part => !string.IsNullOrEmpty(part))
                .ToArray();
                
            if (parts.Length == 0)
            {
                return value;
            }
            
            // A single word keeps its inner casing. An already camel-cased word is returned as is,
            // an all-caps word of two or more letters is fully lowered ("ID" to "id"), and other
            // capitalized words lower only their first letter ("GetById" to "getById").
            if (parts.Length == 1)
            {
                string word = parts[0];
                if (char.IsLower(word[0]) && word.Any(char.IsUpper))
                {
                    return word;
                }
                if (char.IsUpper(word[0]))
                {
                    if (word.Length > 1 && word.All(char.IsUpper))
                    {
                        return word.ToLowerInvariant();
                    }
                    return char.ToLowerInvariant(word[0]) + word.Substring(1);
                }
                return word;
            }
            
            // With several words, the first is fully lowered and the rest are capitalized with
            // lowered tails, so "get_HTTP" gives "getHttp".
            string result = parts[0].ToLowerInvariant();
            for (int i = 1; i < parts.Length; i++)
            {
                if (!string.IsNullOrEmpty(parts[i]))
                {
                    result += char.ToUpperInvariant(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                }
            }
            return result;
        }
        
        private string ToPascalCase(string value)
        {
            string camel = ToCamelCase(value);
            if (string.IsNullOrEmpty(camel))
            {
                return camel;
            }
            return char.ToUpperInvariant(camel[0]) + camel.Substring(1);
        }
        
        private string NormalizeSegment(string segment)
        {
            // Zero- or one-character segments are returned untouched, so a lone lowercase letter
            // stays lowercase.
            if (string.IsNullOrEmpty(segment) || segment.Length <= 1)
            {
                return segment;
            }
            
            // An all-capital segment is one word, so "GET" becomes "Get"; a digit makes this check
            // fail, and "ID2" reaches the last branch as "Id2".
            if (segment.All(char.IsUpper))
            {
                return char.ToUpperInvariant(segment[0]) + segment.Substring(1).ToLowerInvariant();
            }
            
            string capitalized = char.IsLower(segment[0]) ? char.ToUpperInvariant(segment[0]) + segment.Substring(1) : segment;
            
            int upperCount = 0;
            for (int i = 0; i < capitalized.Length && char.IsUpper(capitalized[i]); i++)
            {
                upperCount++;
            }
            
            if (upperCount <= 1)
            {
                return NormalizeAcronyms(capitalized);
            }
            
            // A capital run followed by a lowercase letter is an acronym plus the start of a word:
            // "HTTPRequest" splits into "HTTP" and "Request" and becomes "HttpRequest".
            if (upperCount < capitalized.Length && char.IsLower(capitalized[upperCount]))
            {
                string head = capitalized.Substring(0, upperCount - 1);
                string tail = capitalized.Substring(upperCount - 1);
                string normalizedTail = NormalizeAcronyms(tail);
                return char.ToUpperInvariant(head[0]) + head.Substring(1).ToLowerInvariant() + normalizedTail;
            }
            
            return char.ToUpperInvariant(capitalized[0]) + capitalized.Substring(1).ToLowerInvariant();
        }
        
        /// <summary>
        /// Walks runs of capitals from left to right, copying non-capitals and single capitals
        /// unchanged; values of two characters or fewer are returned as is.
        /// </summary>
        private string NormalizeAcronyms(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= 2)
            {
                return value;
            }
            
            StringBuilder builder = new StringBuilder();
            int position = 0;
            while (position < value.Length)
            {
                int upperRun = 0;
                int start = position;
                while (position < value.Length && char.IsUpper(value[position]))
                {
                    upperRun++;
                    position++;
                }
                
                if (upperRun == 0)
                {
                    builder.Append(value[start]);
                    position = start + 1;
                }
                else if (upperRun == 1)
                {
                    builder.Append(value[start]);
                }
                else
                {
                    // A run followed by a lowercase letter keeps its last capital as the next
                    // word's start, so "GetUserIDList" becomes "GetUserIdList". A run at the end,
                    // or before a non-lowercase character, is folded whole, so "GetByID" becomes
                    // "GetById".
                    if (position < value.Length && char.IsLower(value[position]))
                    {
                        string acronym = value.Substring(start, upperRun - 1);
                        builder.Append(char.ToUpperInvariant(acronym[0]));
                        builder.Append(acronym.Substring(1).ToLowerInvariant());
                        builder.Append(value[start + upperRun - 1]);
                    }
                    else
                    {
                        string run = value.Substring(start, upperRun);
                        builder.Append(char.ToUpperInvariant(run[0]));
                        builder.Append(run.Substring(1).ToLowerInvariant());
                    }
                }
            }
            return builder.ToString();
        }
    }
}
