/*
 * Declares a template contract answering two yes-or-no questions about an operation model.
 */
#nullable enable

namespace App.Codegen;

using App.Bootstrap;
using Abstractions;


interface TemplateBase : ITemplateAware
{
    bool HasDirectReference(OperationModel operation);
    bool HasUnionReference(OperationModel operation);
}
