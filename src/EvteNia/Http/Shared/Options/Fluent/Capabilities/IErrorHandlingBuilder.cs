namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Configures HTTP error handling strategies for different status codes.
/// </summary>
public interface IErrorHandlingBuilder
{
    /// <summary>
    /// Configure which status codes should return null (no exception).
    /// Example: ReturnNullFor(404) for "Get by ID" methods that should return null instead of throwing.
    /// </summary>
    IErrorHandlingBuilder ReturnNullFor(params int[] statusCodes);

    /// <summary>
    /// Configure which status codes should return error objects (status/success/error).
    /// Example: ReturnErrorFor(400, 422) for user input validation errors.
    /// </summary>
    IErrorHandlingBuilder ReturnErrorFor(params int[] statusCodes);

    /// <summary>
    /// Configure which status codes should throw exceptions (typically server errors).
    /// Example: ThrowFor(500, 502, 503) for infrastructure failures.
    /// </summary>
    IErrorHandlingBuilder ThrowFor(params int[] statusCodes);
}
