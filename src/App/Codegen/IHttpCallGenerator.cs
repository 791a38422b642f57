using Abstractions;

namespace App.Codegen;

/// <summary>
/// Writes the body of a generated client method: the call to the HTTP utilities.
/// </summary>
internal interface IHttpCallGenerator
{
    string BuildOperationCall(OperationModel operation, ApiSettings options, OperationParameters parameters);
}
