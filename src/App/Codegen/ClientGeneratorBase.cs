using System.Collections.Generic;
using Abstractions;
using App.Bootstrap;
using App.OpenApi.Filters;

namespace App.Codegen;

/// <summary>
/// Writes the client files of a document from its operations grouped by tag.
/// </summary>
internal interface ClientGeneratorBase
{
    void Generate(TypeDefinition definition, Dictionary<string, List<OperationModel>> pathGroups, ApiSettings options, ITemplateAware metadata);
}
