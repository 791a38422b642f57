/*
 * Turns free text into C# line comments: blank input gives an empty string, block-comment
 * delimiters are escaped, and each line gets a "// " prefix.
 */
using Annotations;

namespace App.Files
{
    internal class CommentFormatter : DocFormatterBase
    {
        /// <summary>
        /// The namespace argument is ignored.
        /// </summary>
        public string FormatComment(string unsanitizedComment, string currentNamespace)
        {
            return this.FormatComment(unsanitizedComment);
        }

        public string FormatComment(string unsanitizedComment)
        {
            if (string.IsNullOrWhiteSpace(unsanitizedComment)) return string.Empty;
            unsanitizedComment = unsanitizedComment.Replace("/*", "/\\*").Replace("*/", "*\\/");
            return "// " + unsanitizedComment.Replace("\n", "\n// ");
        }
    }
}
