using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Annotations;
using App.Extensions;

namespace App.Files
{
    /// <summary>
    /// Writes the imports that a file needs from the custom files it is linked to: for each custom
    /// file, the names it exports that occur in the lines, imported from its module path. The lines
    /// are only searched, never written. A custom file none of whose names occur gives no import.
    /// </summary>
    internal class DefinitionWriter : IDefinitionWriter
    {
        private static readonly Regex Exports = new Regex(@"export\s+(?:declare\s+)?(?:async\s+)?(?:const|let|var|function|class|interface|type|enum)\s+([A-Za-z_$][\w$]*)|export\s*\{([^}]*)\}");

        private readonly IExtensionProvider extensionProvider;
        private readonly IMemberTransformer memberTransformer;

        public DefinitionWriter(IExtensionProvider extensionProvider, IMemberTransformer memberTransformer)
        {
            this.extensionProvider = extensionProvider;
            this.memberTransformer = memberTransformer;
        }

        public string WriteDefinition(string typeName, List<ItemSetBase> lines, List<CodeItem> conventions)
        {
            var text = string.Join("\n", lines.Select(x => x.GetName()));
            var builder = new StringBuilder();
            foreach (var file in conventions)
            {
                var names = GetExportedNames(file)
                    .Where(name => Regex.IsMatch(text, @"(?<![\w$])" + Regex.Escape(name) + @"(?![\w$])"))
                    .ToList();
                if (!names.Any())
                    continue;
                var request = new RenderRequest
                {
                    Source = extensionProvider.ResolveName(typeName, file.GetPath() ?? string.Empty, file.GetFileName() ?? string.Empty),
                    Lines = names
                };
                builder.AppendLine(extensionProvider.ResolveName(request));
            }

            return builder.ToString();
        }

        /// <summary>
        /// The names that the parts of a custom file declare with export, in order, each once; an
        /// export list gives the name after "as" where there is one.
        /// </summary>
        private IEnumerable<string> GetExportedNames(CodeItem file)
        {
            return file.Items
                .Select(x => memberTransformer.ReplaceCustomFileTypeName(x.GetName() ?? string.Empty, file))
                .SelectMany(x => Exports.Matches(x).Cast<Match>())
                .SelectMany(m => m.Groups[1].Success
                    ? new[] { m.Groups[1].Value }
                    : m.Groups[2].Value.Split(',').Select(x => x.Split(new[] { " as " }, System.StringSplitOptions.None).Last().Trim()))
                .Where(x => x.Length > 0)
                .Distinct();
        }
    }
}
