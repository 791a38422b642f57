using System.Collections.Generic;
using System.Linq;
using System.Text;
using Annotations;
using App.Extensions;

namespace App.Files
{
    /// <summary>
    /// Writes the member lines of a type's definition, one per line, skipping empty ones. With no
    /// lines there is no definition.
    /// </summary>
    internal class DefinitionWriter : IDefinitionWriter
    {
        public string WriteDefinition(string typeName, List<ItemSetBase> lines, List<CodeItem> conventions)
        {
            var builder = new StringBuilder();
            foreach (var name in lines.Select(x => x.GetName()).Where(x => !string.IsNullOrEmpty(x)))
                builder.AppendLine(name);
            return builder.ToString();
        }
    }
}
