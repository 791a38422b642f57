/*
 * Forwards descriptors into an IResponseFilter through the IImportManager interface;
 * ValidateOperations only rejects null operations or content.
 */
using System;
using System.Collections.Generic;
using Abstractions;
using App.Bootstrap;
using Builders;

namespace App.Codegen;

internal class OperationsWriter : IImportManager
{
    public void ValidateOperations(IEnumerable<OperationModel> operations, ApiSettings options, IResponseFilter content)
    {
        if (operations == null) throw new ArgumentNullException(nameof(operations));
        if (content == null) throw new ArgumentNullException(nameof(content));
    }

    public void WriteEntries(IResponseFilter content, IEnumerable<String> beforeDefinitions) { }

    public void WriteEntries(IResponseFilter content, IEnumerable<TypeDescriptor> constructs)
    {
        // A null constructs sequence is treated as empty, so nothing is added and no exception is
        // thrown.
        foreach (var construct in constructs ?? [])
        {
            content.Add(construct);
        }
    }
}
