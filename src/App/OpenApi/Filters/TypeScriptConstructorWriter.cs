/*
 * Renders a TypeScript constructor declaration as text from a ConstructorModel;
 * RegisterDefaultServices registers it as the IConstructorWriter. Output begins with a CRLF and is
 * indented two spaces per Offset level. All arguments go on the signature line, and body lines sit
 * one level deeper.
 */
using System.Linq;
using System.Text;
using Annotations;

namespace App.OpenApi.Filters;

internal class TypeScriptConstructorWriter : IConstructorWriter
{
    /// <inheritdoc />
    public string WriteConstructor(ConstructorModel model)
    {
        StringBuilder sb = new();

        // Computed once because the signature line and the closing brace share the model's depth,
        // while inner lines use Offset + 1.
        string leftIndent = Offset(model.Offset);

        sb.Append("\r\n");
        sb.Append(leftIndent);
        sb.Append("constructor(");

        for (int i = 0; i < model.Arguments.Count; i++)
        {
            ConstructorArgument argument = model.Arguments[i];

            // Access comes first, then modifiers, then the name, matching TypeScript
            // parameter-property order.
            if (!string.IsNullOrEmpty(argument.Access))
            {
                sb.Append(argument.Access + " ");
            }

            if (argument.Modifiers is not null && 0 < argument.Modifiers.Length)
            {
                sb.Append(string.Join(" ", argument.Modifiers) + " ");
            }

            // Example: Access "private", Modifiers ["readonly"], Name "id", Optional true, Type
            // "number" gives "private readonly id?: number".
            sb.Append(argument.Name);

            if (argument.Optional)
            {
                sb.Append("?");
            }

            sb.Append(": " + argument.Type);

            // Separator only between arguments, so zero arguments give "constructor()" and the
            // last argument has no trailing comma.
            if (i < model.Arguments.Count - 1)
            {
                sb.Append(", ");
            }
        }

        // With no base call, no body and no fields, the constructor collapses to a one-line empty
        // body.
        if (model.Inheritance is null && string.IsNullOrEmpty(model.Body) && (model.Fields is null || !model.Fields.Any()))
        {
            sb.Append(") { }");
        }
        else
        {
            sb.Append(") {");

            if (model.Inheritance is not null)
            {
                sb.Append("\r\n");
                sb.Append(Offset(model.Offset + 1));

                sb.Append("super(");
                sb.Append(string.Join(", ", model.Inheritance.ConstructorArguments.Select(fa => fa.Source)));
                sb.Append(");");
            }
            else if (!string.IsNullOrEmpty(model.Body))
            {
                sb.Append("\r\n");
                sb.Append(Offset(model.Offset + 1));

                sb.Append(model.Body);
            }

            if (model.Fields is not null)
            {
                foreach (var property in model.Fields)
                {
                    sb.Append("\r\n");
                    sb.Append(Offset(model.Offset + 1));

                    sb.Append(property.Source);
                }
            }

            sb.Append("\r\n");
            sb.Append(leftIndent);
            sb.Append("}");
        }

        return sb.ToString();
    }

    /// <inheritdoc />
    public string GetEmptyOutput(ConstructorModel model) => string.Empty;

    private string Offset(int depth) => new(' ', depth * 2);
}
