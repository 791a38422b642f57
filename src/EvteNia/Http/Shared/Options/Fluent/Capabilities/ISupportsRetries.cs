using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring HTTP retry behavior.
/// </summary>
internal interface ISupportsRetries<TBuilder>
    where TBuilder : ISupportsRetries<TBuilder>
{
    /// <summary>
    /// Enable retry logic with default parameters.
    /// </summary>
    TBuilder WithRetries();

    /// <summary>
    /// Configure maximum retry attempts.
    /// </summary>
    /// <param name="maxAttempts">Maximum number of HTTP attempts</param>
    TBuilder WithRetries(int maxAttempts);

    /// <summary>
    /// Configure retry behavior with specific parameters.
    /// </summary>
    /// <param name="maxAttempts">Maximum number of HTTP attempts</param>
    /// <param name="baseDelaySeconds">Base delay between retries in seconds</param>
    /// <param name="maxDelaySeconds">Maximum delay cap in seconds</param>
    /// <param name="retryStatusCodes">HTTP status codes that trigger retry</param>
    TBuilder WithRetries(int maxAttempts, double baseDelaySeconds, double maxDelaySeconds,
        params int[] retryStatusCodes);
}
