using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring synchronous method generation alongside asynchronous methods.
/// Enables dual sync/async HTTP method support for blocking operation clients.
/// </summary>
internal interface ISupportsSyncMethods<TBuilder>
    where TBuilder : ISupportsSyncMethods<TBuilder>
{
    /// <summary>
    /// Generates both synchronous and asynchronous HTTP methods for each API operation.
    ///
    /// Example output:
    /// - Synchronous method: decimal Add(CalculatorRequest request)
    /// - Asynchronous method: Task&lt;decimal&gt; AddAsync(CalculatorRequest request)
    /// </summary>
    TBuilder WithSyncMethods();
}
