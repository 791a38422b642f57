using Abstractions;
using Builders;

namespace App.Codegen;

/// <summary>
/// Names the templated parameter and return types of an operation and binds them to a writer.
/// </summary>
internal interface ITemplateReferenceService
{
    void AnnotateOperation(OperationModel endpoint, IValueWriter writer);
}
