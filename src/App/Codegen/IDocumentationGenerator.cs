using Abstractions;
using App.Bootstrap;

namespace App.Codegen;

/// <summary>
/// Writes the documentation comment of a generated client method.
/// </summary>
internal interface IDocumentationGenerator
{
    string BuildOperationComment(OperationModel operation, AngularOptions configuration, OperationParameters methodParameterGroup);
}
