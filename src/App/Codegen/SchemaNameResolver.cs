/*
 * Turns OpenAPI references, types and names into the strings the generator emits. These are short
 * names taken from reference paths, target type names for primitive types, and component reference
 * paths. CanBeNamedType decides which schemas may get a name of their own. ToSafeIdentifier and
 * ToPascalCase clean up raw names into identifiers.
 */
using App.Bootstrap;
using Microsoft.OpenApi.Models;

namespace App.Codegen
{
    internal class SchemaNameResolver : SchemaHelper
    {
        /// <summary>
        /// Returns the text after the last separator: "#/components/schemas/Pet" gives "Pet", and
        /// "api_Pet" gives "Pet". Slashes take precedence over underscores, so "a_b/c" gives "c". A
        /// trailing slash yields an empty string, and null or empty input gives "Unknown".
        /// </summary>
        public string LastSegment(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return "Unknown";
            
            if (reference.StartsWith("#/"))
            {
                var parts = reference.Split('/');
                return parts[parts.Length - 1];
            }
            
            if (reference.Contains("/"))
            {
                var parts = reference.Split('/');
                return parts[parts.Length - 1];
            }
            
            if (reference.Contains("_"))
            {
                var parts = reference.Split('_');
                return parts[parts.Length - 1];
            }
            
            return reference;
        }
        
        /// <summary>
        /// Maps an OpenAPI type and optional format to a target type name. Only string formats
        /// change the result: date-time and date give "Date", and binary gives "Blob". Integer and
        /// number always give "number". A null or unknown type falls to the default case and throws
        /// NotSupportedException.
        /// </summary>
        public string MapToJsonType(string type, string? format = null)
        {
            switch (type)
            {
                case "string":
                    switch (format)
                    {
                        case "date-time":
                            return "Date";
                        case "date":
                            return "Date";
                        case "uuid":
                            return "string";
                        case "uri":
                            return "string";
                        case "email":
                            return "string";
                        case "binary":
                            return "Blob";
                        case "byte":
                            return "string";
                        default:
                            return "string";
                    }
                
                case "integer":
                    switch (format)
                    {
                        case "int64":
                            return "number"; 
                        case "int32":
                            return "number";
                        default:
                            return "number";
                    }
                
                case "number":
                    switch (format)
                    {
                        case "float":
                            return "number";
                        case "double":
                            return "number";
                        default:
                            return "number";
                    }
                
                case "boolean":
                    return "boolean";
                
                case "array":
                    return "array";
                
                case "object":
                    return "object";
                
                case "null":
                    return "null";
                
                default:
                    throw new System.NotSupportedException($"Unsupported OpenAPI type: {type}");
            }
        }
        
        public string BuildReference(ReferenceType? type, string? reference)
        {
            // Returns null when either part is missing. Otherwise (Schema, "Pet") gives
            // "#/components/schemas/Pet", with the reference text inserted unchanged.
            if (type == null || string.IsNullOrEmpty(reference))
                return null;
            
            var typeKey = GetComponentFolder(type.Value);
            return $"#/components/{typeKey}/{reference}";
        }
        
        public string GetComponentFolder(ReferenceType type)
        {
            switch (type)
            {
                case ReferenceType.Schema:
                    return "schemas";
                case ReferenceType.Response:
                    return "responses";
                case ReferenceType.Parameter:
                    return "parameters";
                case ReferenceType.Example:
                    return "examples";
                case ReferenceType.RequestBody:
                    return "requestBodies";
                case ReferenceType.Header:
                    return "headers";
                case ReferenceType.SecurityScheme:
                    return "securitySchemes";
                case ReferenceType.Link:
                    return "links";
                case ReferenceType.Callback:
                    return "callbacks";
                // ReferenceType values not listed above fall back to the schemas folder.
                default:
                    return "schemas";
            }
        }
        
        /// <summary>
        /// A schema can be named if it is a reference, has enum values, or is a primitive
        /// (including "null") without oneOf, anyOf or allOf. Null, object, array and untyped
        /// schemas cannot be named. The reference check comes first, so a referenced schema
        /// qualifies even if it is composed.
        /// </summary>
        public bool CanBeNamedType(OpenApiSchema schema)
        {
            if (schema == null)
                return false;
            if (schema.Reference != null)
                return true;
            if (schema.Enum?.Count > 0)
                return true;
            
            if (!string.IsNullOrEmpty(schema.Type) && IsPrimitiveType(schema.Type))
            {
                if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
                    return false;
                return true;
            }
            
            return false;
        }
        
        private bool IsPrimitiveType(string type)
        {
            return type == "string" || 
                   type == "number" || 
                   type == "integer" || 
                   type == "boolean" || 
                   type == "null";
        }
        
        /// <summary>
        /// Keeps only letters, digits and underscores, then adds a leading underscore if the result
        /// starts with a digit: "2fa-code" gives "_2facode". Input where nothing is kept, such as
        /// "-!", gives "UnknownType", while null or empty input gives "Unknown".
        /// </summary>
        public string ToSafeIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "Unknown";
            
            var sanitized = new System.Text.StringBuilder();
            foreach (var c in name)
            {
                // char.IsLetterOrDigit also accepts non-ASCII letters and digits, so those pass
                // through unchanged.
                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    sanitized.Append(c);
                }
            }
            
            var result = sanitized.ToString();
            
            if (result.Length > 0 && char.IsDigit(result[0]))
            {
                result = "_" + result;
            }
            
            if (string.IsNullOrEmpty(result))
            {
                result = "UnknownType";
            }
            
            return result;
        }
        
        /// <summary>
        /// Splits on underscore, hyphen, space and dot, and before every uppercase letter. It then
        /// uppercases each word's first letter and keeps the rest as is: "user_id" gives "UserId",
        /// and "petStore" gives "PetStore". Runs of capitals split into single letters and rejoin
        /// unchanged, so "HTTPCode" stays "HTTPCode".
        /// </summary>
        public string ToPascalCase(string name)
        {
            // Null and empty input are returned as given.
            if (string.IsNullOrEmpty(name))
                return name;
            
            var words = new System.Collections.Generic.List<string>();
            var currentWord = new System.Text.StringBuilder();
            
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                
                if (c == '_' || c == '-' || c == ' ' || c == '.')
                {
                    if (currentWord.Length > 0)
                    {
                        words.Add(currentWord.ToString());
                        currentWord.Clear();
                    }
                }
                else if (char.IsUpper(c) && currentWord.Length > 0)
                {
                    words.Add(currentWord.ToString());
                    currentWord.Clear();
                    currentWord.Append(c);
                }
                else
                {
                    currentWord.Append(c);
                }
            }
            
            if (currentWord.Length > 0)
            {
                words.Add(currentWord.ToString());
            }
            
            // Input made only of separators, such as "__", produces no words and is returned
            // unchanged.
            if (words.Count == 0)
                return name;
            
            var result = new System.Text.StringBuilder();
            foreach (var word in words)
            {
                if (word.Length > 0)
                {
                    result.Append(char.ToUpper(word[0]));
                    
                    if (word.Length > 1)
                    {
                        result.Append(word.Substring(1));
                    }
                }
            }
            
            return result.ToString();
        }
    }
}
