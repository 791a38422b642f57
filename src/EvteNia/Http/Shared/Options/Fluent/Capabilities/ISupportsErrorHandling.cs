using System;
using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring HTTP error handling strategies.
/// Controls what generated clients do when HTTP requests fail (404, 500, etc.).
/// </summary>
public interface ISupportsErrorHandling<TBuilder>
    where TBuilder : ISupportsErrorHandling<TBuilder>
{
    /// <summary>
    /// Configure error handling with the default strategy.
    /// </summary>
    TBuilder WithErrorHandling();

    /// <summary>
    /// Configure error handling with custom status code policy.
    ///
    /// Example:
    /// WithErrorHandling(error => error.ReturnNullFor(404).ReturnErrorFor(400, 401));
    /// </summary>
    TBuilder WithErrorHandling(System.Action<IErrorHandlingBuilder> configure);
}
