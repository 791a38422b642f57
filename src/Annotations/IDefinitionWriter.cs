using System.Collections.Generic;
using App.Extensions;

namespace Annotations
{
    /// <summary>
    /// Writes the definition part of a type document from its lines and its custom files.
    /// </summary>
    internal interface IDefinitionWriter
    {
        string WriteDefinition(string typeName, List<ItemSetBase> lines, List<CodeItem> conventions);
    }
}
