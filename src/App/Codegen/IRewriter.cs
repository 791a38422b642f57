using Abstractions;
using App.Bootstrap;

namespace App.Codegen;

/// <summary>
/// Rewrites an operation path into the text of a TypeScript template literal.
/// </summary>
internal interface IRewriter
{
    string RewriteTemplate(OperationModel operation, AngularOptions angularOptions, OperationParameters operationParameters);
}
