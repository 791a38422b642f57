using Abstractions;

namespace App.Codegen;

/// <summary>
/// Gives the return type text of an operation.
/// </summary>
internal interface IReturnTypeResolver
{
    string GetReturnTypeName(OperationModel operation);
}
