using System.Linq;
using System.Text;
using Annotations;

namespace App.Files
{
    /// <summary>
    /// Writes a TypeScript constructor: the signature alone, or the whole constructor with its
    /// doc comment and body, indented by four spaces per level.
    /// </summary>
    internal class TypeScriptMethodWriter : IConstructorFormatter
    {
        private const string IndentUnit = "    ";

        /// <summary>
        /// Each parameter is written as its modifiers, its access modifier, its name (with "?" when
        /// optional), its type (with "| null" when nullable) and its default value, when present.
        /// </summary>
        public string FormatSignature(ConstructorContext context)
        {
            var parameters = (context.Parameters ?? new System.Collections.Generic.List<ParameterDescriptor>()).Select(parameter =>
            {
                var builder = new StringBuilder();
                foreach (var modifier in parameter.Modifiers.Where(x => !string.IsNullOrEmpty(x)))
                    builder.Append(modifier).Append(' ');
                if (!string.IsNullOrEmpty(parameter.Modifier))
                    builder.Append(parameter.Modifier).Append(' ');
                if (parameter.IsReadonly)
                    builder.Append("readonly ");
                builder.Append(parameter.Name);
                if (parameter.IsOptional)
                    builder.Append('?');
                builder.Append(": ").Append(parameter.TypeName);
                if (parameter.IsNullable)
                    builder.Append(" | null");
                if (!string.IsNullOrEmpty(parameter.DefaultValue))
                    builder.Append(" = ").Append(parameter.DefaultValue);
                return builder.ToString();
            });
            return "constructor(" + string.Join(", ", parameters) + ")";
        }

        public string FormatBody(ConstructorContext context)
        {
            var indent = string.Concat(Enumerable.Repeat(IndentUnit, context.Indent));
            var builder = new StringBuilder();
            if (context.DocLines != null && context.DocLines.Any())
            {
                builder.AppendLine(indent + "/**");
                context.DocLines.ForEach(line => builder.AppendLine(indent + " * " + line.Text));
                builder.AppendLine(indent + " */");
            }

            builder.AppendLine(indent + FormatSignature(context) + " {");
            var bodyLines = (context.Body ?? string.Empty).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in bodyLines)
                builder.AppendLine(indent + IndentUnit + line.Trim());
            builder.Append(indent + "}");
            return builder.ToString();
        }
    }
}
