/*
 * Wraps an OperationModel as IOperationInfo by copying its values once in the constructor, so the
 * properties are fixed snapshots. Null text becomes an empty string. Summary holds the model's Url
 * and Description holds its Path.
 */
using EvteNia.Http.Shared;
using Microsoft.OpenApi.Models;
using System;
using Abstractions;

namespace App.Codegen;

/// <summary>
/// Adapter to convert an OperationModel to IOperationInfo
/// </summary>
internal class OperationInfoAdapter : IOperationInfo
{
    public string OperationId { get; }
    public string HttpMethod { get; }
    public string Summary { get; }
    public string Description { get; }

    public OperationInfoAdapter(OperationModel operation)
    {
        if (operation == null)
            throw new ArgumentNullException(nameof(operation));

        OperationId = operation.GetName() ?? string.Empty;
        HttpMethod = MapOperationTypeToHttpMethod(operation.GetHttpMethod());
        Summary = operation.Url ?? string.Empty;
        Description = operation.Path ?? string.Empty;
    }

    private static string MapOperationTypeToHttpMethod(string? method)
    {
        // The match ignores case, so "patch" gives "PATCH". A null verb or any unlisted one, such
        // as "CONNECT", falls back to "GET".
        return method?.ToUpperInvariant() switch
        {
            "GET" => "GET",
            "POST" => "POST",
            "PUT" => "PUT",
            "DELETE" => "DELETE",
            "PATCH" => "PATCH",
            "HEAD" => "HEAD",
            "OPTIONS" => "OPTIONS",
            "TRACE" => "TRACE",
            _ => "GET"
        };
    }
}
