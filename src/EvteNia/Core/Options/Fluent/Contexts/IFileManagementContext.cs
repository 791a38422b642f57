using System;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent.Contexts;

/// <summary>
/// Provides access to file management configuration in fluent options.
/// </summary>
/// <typeparam name="TOptions">The options type for method chaining.</typeparam>
public interface IFileManagementContext<out TOptions>
{
    /// <summary>
    /// Configures file management and writing behavior using fluent API.
    /// </summary>
    /// <param name="configure">Action to configure file management.</param>
    /// <returns>The options instance for chaining.</returns>
    TOptions WithFileManagement(Action<IFileManagementBuilder> configure);
}
