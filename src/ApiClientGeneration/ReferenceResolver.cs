using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using App.Files;

namespace ApiClientGeneration
{
    /// <summary>
    /// Type names from schema names: the last segment of a reference such as
    /// "#/components/schemas/pet-status" is split at every character that cannot stand in an
    /// identifier and joined in PascalCase ("PetStatus"); a leading digit gets "_" in front, and
    /// TypeScript keywords get "_" appended.
    /// </summary>
    internal class ReferenceResolver : IReferenceResolver2
    {
        private static readonly HashSet<string> reservedWords = new HashSet<string>
        {
            "break", "case", "catch", "class", "const", "continue", "debugger", "default", "delete",
            "do", "else", "enum", "export", "extends", "false", "finally", "for", "function", "if",
            "import", "in", "instanceof", "new", "null", "return", "super", "switch", "this", "throw",
            "true", "try", "typeof", "var", "void", "while", "with", "as", "implements", "interface",
            "let", "package", "private", "protected", "public", "static", "yield", "any", "boolean",
            "number", "string", "symbol", "type", "object", "never", "unknown", "undefined"
        };

        public string GetTypeName(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                return schemaName;
            }

            var name = schemaName.Contains('/') ? schemaName.Substring(schemaName.LastIndexOf('/') + 1) : schemaName;
            var builder = new StringBuilder();
            foreach (var part in Regex.Split(name, "[^A-Za-z0-9_$]+").Where(part => part.Length > 0))
            {
                builder.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1));
            }

            var typeName = builder.Length == 0 ? "Type" : builder.ToString();
            return GetSafeIdentifier(char.IsDigit(typeName[0]) ? "_" + typeName : typeName);
        }

        public string GetSafeIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return identifier;
            }

            return reservedWords.Contains(identifier) ? identifier + "_" : identifier;
        }
    }
}
