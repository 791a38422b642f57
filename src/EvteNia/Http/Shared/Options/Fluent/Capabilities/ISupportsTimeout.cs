using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring HTTP request timeouts.
/// </summary>
public interface ISupportsTimeout<TBuilder>
    where TBuilder : ISupportsTimeout<TBuilder>
{
    /// <summary>
    /// Configure HTTP request timeout in seconds.
    /// </summary>
    TBuilder WithTimeout(double seconds);

    /// <summary>
    /// Configure HTTP timeout with connection, read, write, pool breakdown.
    /// </summary>
    TBuilder WithTimeout(double? connect, double? read, double? write = null, double? pool = null);
}
