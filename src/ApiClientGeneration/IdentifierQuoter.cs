/*
 * Wraps a name in single quotes when it contains a dot, contains any of a fixed set of punctuation
 * characters or a space, or starts with a digit; any other name is returned unchanged.
 */
using App.Files;

namespace ApiClientGeneration
{
    class IdentifierQuoter : IIdentifierEscaper
    {

        public string EscapeIdentifier(string name)
        {
            // Null or empty names come back as they are, so NeedsQuoting never receives null from
            // here.
            if (string.IsNullOrEmpty(name))
                return name;

            // Check if escaping is needed
            if (NeedsQuoting(name) || name.Contains("."))
            {
                // For example, "user.id" becomes "'user.id'" and "2xx" becomes "'2xx'", while
                // "name" is returned as is.
                return $"'{name}'";
            }

            return name;
        }

        public bool NeedsQuoting(string name)
        {
            
            // A dot is not in this set, so NeedsQuoting("a.b") is false, and only EscapeIdentifier
            // quotes dotted names. A null argument throws on the first Contains call.
            return name.Contains("+") || name.Contains("-") ||
                   name.Contains(" ") || name.Contains("/") || name.Contains("\\") ||
                   name.Contains("*") || name.Contains("@") || name.Contains(":") ||
                   name.Contains("{") || name.Contains("}") || name.Contains("[") ||
                   name.Contains("]") || name.Contains("(") || name.Contains(")") ||
                   name.Contains("!") || name.Contains("?") || name.Contains("#") ||
                   name.Contains("%") || name.Contains("^") || name.Contains("&") ||
                   name.Contains("=") || name.Contains("|") || name.Contains("<") ||
                   name.Contains(">") || name.Contains(",") || name.Contains(";") ||
                   name.Contains("'") || name.Contains("\"") || name.Contains("`") ||
                   name.Contains("~") || (name.Length > 0 && char.IsDigit(name[0]));
        }
    }
}
