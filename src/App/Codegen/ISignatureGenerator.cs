using Abstractions;

namespace App.Codegen;

/// <summary>
/// Builds the declaration line of a generated client method.
/// </summary>
internal interface ISignatureGenerator
{
    string BuildMethodSignature(OperationModel operation, ApiSettings options);
}
