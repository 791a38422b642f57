using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent.Contexts;

/// <summary>
/// Provides access to naming configuration in fluent options.
/// </summary>
/// <typeparam name="TOptions">The options type for method chaining.</typeparam>
public interface INamingContext<out TOptions>
{
    /// <summary>
    /// Configures naming convention rules using fluent API.
    /// </summary>
    /// <param name="configure">Action to configure naming.</param>
    /// <returns>The options instance for chaining.</returns>
    TOptions WithNaming(Action<INamingBuilder> configure);
}
