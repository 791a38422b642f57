namespace EvteNia.OpenApi.Models;

/// <summary>
/// Header definition used during OpenAPI parsing/generation.
/// </summary>
public interface IHeaderFilterContext
{
    string HeaderName { get; }
    bool IsRequired { get; }
    /// <summary>
    /// Null when the header belongs to no service.
    /// </summary>
    string? ServiceName { get; }
    string HttpMethod { get; }
    string OperationId { get; }
}
