using System.Linq;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.Files
{
    /// <summary>
    /// Renders the dependencies of a custom file as import lines, in the order they were added: a
    /// dependency with names imports them from its module, one without names only loads it. Then the
    /// custom files it imports, with the names of theirs that its parts use, read from the parts as
    /// the body writes them, with their placeholders filled.
    /// </summary>
    internal class DeclarationRenderer : IDeclarationRenderer
    {
        private readonly IExtensionProvider extensionProvider;
        private readonly IDefinitionWriter definitionWriter;
        private readonly IMemberFormatter memberFormatter;

        public DeclarationRenderer(IExtensionProvider extensionProvider, IDefinitionWriter definitionWriter, IMemberFormatter memberFormatter)
        {
            this.extensionProvider = extensionProvider;
            this.definitionWriter = definitionWriter;
            this.memberFormatter = memberFormatter;
        }

        public string Render(CodeItem model)
        {
            var builder = new StringBuilder();
            foreach (var dependency in model.GetDependencies())
            {
                var request = new RenderRequest
                {
                    Source = dependency.GetTitle(),
                    Lines = dependency.GetTags()?.ToList() ?? new System.Collections.Generic.List<string>()
                };
                builder.AppendLine(extensionProvider.ResolveName(request));
            }

            var parts = model.Items.Select(x => new ItemSetBase(memberFormatter.FormatSignature(x, true, true))).ToList();
            builder.Append(definitionWriter.WriteDefinition(model.GetPath() ?? string.Empty, parts, model.GetCustomFiles()));
            return builder.ToString();
        }
    }
}
