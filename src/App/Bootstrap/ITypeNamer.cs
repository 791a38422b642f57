using Abstractions;
using Builders;

namespace App.Bootstrap;

/// <summary>
/// Names the templated types of an operation and writes them to a writer.
/// </summary>
internal interface ITypeNamer
{
    void NameOperationTypes(OperationModel operation, IValueWriter unionTypes);
}
