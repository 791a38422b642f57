namespace App.OpenApi.Filters {

    using System.Collections.Generic;
    using System.Linq;
    using System;
    using App.OpenApi.Models;
    using App.Bootstrap;

    /// <summary>
    /// Gives parameters that share a name distinct names based on their location
    /// </summary>
    internal class ParameterNameResolver : ISchemaSorter {
        public void Sort(List<HeaderSpec> parameters) {
            // A null list or one with fewer than two entries is left untouched.
            if (parameters == null || parameters.Count < 2) {
                return; // No duplicates possible with fewer than two parameters
            }

            // Find parameters with duplicate names
            var duplicateNames = parameters.GroupBy(p => CleanParameterName(p.GetName()))
                                          .Where(g => g.Count() > 1)
                                          .ToList();
            
            // Only Pattern is assigned. The stored names stay as they are, and the first entry of
            // each group keeps its Pattern.
            foreach (var group in duplicateNames)
            {
                // Order the duplicates by location priority
                var sortedParams = group.ToList()
                    .OrderBy(p => GetLocationPriority(p.GetLocation()))
                    .ToList();
                    
                // The first parameter keeps its name, the others get distinct names
                for (int i = 1; i < sortedParams.Count; i++)
                {
                    // OrderBy is stable, so entries of equal location keep their list order
                    // (path-level, then operation-level, then body).
                    var param = sortedParams[i];
                    
                    // The description references the parameter with the @ symbol
                    if (param.GetDescription() != null && param.GetDescription().Contains("@" + param.GetName()))
                    {
                        // "user" and "id" are matched as substrings ignoring case, so "width" also
                        // gets the "target" prefix. For example, "userId" becomes "targetUserId"
                        // and "limit" becomes "fnLimit".
                        var nameFromType = CleanParameterName(param.GetName());
                        
                        // Check for user ID specific patterns
                        if ((nameFromType.ToLower().Contains("user") || nameFromType.ToLower().Contains("id")))
                        {
                            param.Pattern = $"target{char.ToUpper(nameFromType[0])}{nameFromType.Substring(1)}";
                        }
                        else
                        {
                            param.Pattern = $"fn{char.ToUpper(nameFromType[0])}{nameFromType.Substring(1)}";
                        }
                        continue;
                    }
                    
                    // Append the location to the name
                    var prefix = GetLocationForUrl(param.GetLocation());
                    var cleanName = CleanParameterName(param.GetName());
                    // The location name is appended, e.g. a query "id" becomes "idQuery".
                    param.Pattern = cleanName + prefix;
                }
            }
        }
        
        private string CleanParameterName(string paramName)
        {
            if (string.IsNullOrEmpty(paramName)) 
                return paramName;
            
            // Remove array type suffix
            if (paramName.EndsWith("[]"))
                paramName = paramName.Substring(0, paramName.Length - 2);
            
            // Handle parameter names with hyphens, underscores or spaces - convert to camelCase
            if (paramName.Contains('-') || paramName.Contains('_') || paramName.Contains(' '))
            {
                // Empty pieces are dropped, so a name made only of separators, such as "--", is
                // returned as it was.
                var parts = paramName.Split(new[] { '-', '_', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    return paramName;
                
                // Start with the first part in lowercase
                var result = parts[0].ToLowerInvariant();
                
                // Append subsequent parts with capitalized first letter
                for (int i = 1; i < parts.Length; i++)
                {
                    if (!string.IsNullOrEmpty(parts[i]))
                    {
                        // The first part is lower-cased whole, and later parts keep only their
                        // initial capital, e.g. "X-Request-ID" becomes "xRequestId".
                        result += char.ToUpper(parts[i][0]) + parts[i].Substring(1).ToLowerInvariant();
                    }
                }
                
                return result;
            }
            
            // If already in camelCase or PascalCase, ensure first character is lowercase
            if (paramName.Length > 0 && char.IsUpper(paramName[0]))
                return char.ToLower(paramName[0]) + paramName.Substring(1);
                
            return paramName;
        }
        
        /// <summary>
        /// Unknown locations get the suffix "Param".
        /// </summary>
        private string GetLocationForUrl(HttpVerbKind location)
        {
            return location switch
            {
                HttpVerbKind.Query => "Query",
                HttpVerbKind.Header => "Header",
                HttpVerbKind.Body => "Body",
                HttpVerbKind.Cookie => "Cookie",
                HttpVerbKind.Path => "Path",
                _ => "Param"
            };
        }
        
        /// <summary>
        /// A lower number sorts first and keeps the unchanged name: a path parameter wins over
        /// body, query, header and cookie duplicates, and unknown locations come last.
        /// </summary>
        private int GetLocationPriority(HttpVerbKind location)
        {
            // Reorder the parameter priority for proper signature ordering
            return location switch
            {
                HttpVerbKind.Path => 0,     // Path parameters must come first (required in URLs)
                HttpVerbKind.Body => 1,     // Body parameters typically come second  
                HttpVerbKind.Query => 2,    // Query parameters third
                HttpVerbKind.Header => 3,   // Headers fourth
                HttpVerbKind.Cookie => 4,   // Cookies fifth
                _ => 5
            };
        }
    }
}
