namespace EvteNia.OpenApi.Models;

/// <summary>
/// Represents an OpenAPI operation being evaluated by filters.
/// </summary>
public interface IOperationContext
{
    /// <summary>Gets the HTTP method (GET, POST, PUT, DELETE, etc.).</summary>
    string HttpMethod { get; }

    /// <summary>Gets the operation identifier from OpenAPI specification.</summary>
    string OperationId { get; }

    /// <summary>Gets the path for this operation (e.g., "/api/v1/users").</summary>
    string Path { get; }

    /// <summary>Gets the service tag associated with this operation.</summary>
    string ServiceTag { get; }
}
