using System;
using System.Linq;

namespace App.Bootstrap;

/// <summary>
/// Utility class for OpenAPI code generation
/// </summary>
internal static class KebabCaseHelper
{
    public static string ToKebabCase(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return string.Empty;
        }

        System.Text.StringBuilder result = new System.Text.StringBuilder();
        // Non-alphanumeric characters become a single dash, never a leading one; only the first
        // character and uppercase letters are lowercased, other characters are copied unchanged.
        char[] chars = str.ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            char currentChar = chars[i];

            // Check if the character is a separator (space, underscore, dash)
            if (!char.IsLetterOrDigit(currentChar))
            {
                // Skip multiple consecutive separators and don't append dash at the beginning
                if (i > 0 && result.Length > 0 && result[result.Length - 1] != '-')
                {
                    result.Append('-');
                }
                continue;
            }

            // Check if current character is uppercase
            bool isUpper = char.IsUpper(currentChar);

            // If it's the first character, just add it in lowercase
            if (i == 0)
            {
                result.Append(char.ToLowerInvariant(currentChar));
                continue;
            }

            // If current character is uppercase and previous character isn't
            // OR if current character is uppercase and next character is lowercase (to handle sequences)
            if (isUpper)
            {
                // Check previous and next characters to determine if we're at the start of a new word
                bool prevIsUpper = i > 0 && char.IsUpper(chars[i - 1]);
                // Digits and other non-uppercase characters count as lowercase here, so an
                // uppercase letter followed by a digit starts a new word.
                bool nextIsLower = i < chars.Length - 1 && !char.IsUpper(chars[i + 1]);

                // Add a dash if:
                // 1. Previous char isn't uppercase (new word starting)
                // 2. Or this is part of an acronym (ALLCAPS) and we're at the end of it
                if (i > 0 && char.IsLetterOrDigit(chars[i - 1]) && (!prevIsUpper || nextIsLower))
                {
                    // A dash starts a word after a lowercase letter or at the last capital of an
                    // acronym, e.g. "XMLParser" becomes "xml-parser" and "userId" becomes
                    // "user-id".
                    result.Append('-');
                }

                // Add the character in lowercase
                result.Append(char.ToLowerInvariant(currentChar));
            }
            else
            {
                // Regular character
                result.Append(currentChar);
            }
        }

        // Trailing separators can leave a final dash, e.g. "name_" gives "name-".
        return result.ToString();
    }
}
