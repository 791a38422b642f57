using System;
using System.Linq;
using EvteNia.Http.Shared;


namespace EvteNia.Http.Shared.Options.Fluent;

/// <summary>
/// Fluent builder for configuring Http HTTP client generation options specific to Http API clients.
/// Provides Http-specific configuration for generated HTTP services.
///
/// === SELF-TYPE PATTERN ===
/// Uses F-bounded constraint for proper method chaining in fluent API:
/// Ensures that after calling WithMethodNames, the returned builder has all capability methods available.
/// </summary>
public interface IHttpOptionsBuilder<out TSelf>
    where TSelf : IHttpOptionsBuilder<TSelf>
{
    /// <summary>
    /// Configures custom method names for generated service methods.
    /// Allows you to customize how method names are generated in the Http client.
    ///
    /// Example:
    /// <code>WithMethodNames(ctx => ctx.DefaultMethodName)</code>
    ///
    /// This method returns <typeparamref name="TSelf"/>, enabling you to chain additional
    /// HTTP-specific configuration methods such as WithOptionsObjectThreshold().
    ///
    /// Example:
    /// <code>
    /// options => options
    ///     .WithMethodNames(ctx => ctx.DefaultMethodName)
    ///     .WithOptionsObjectThreshold(5)
    /// </code>
    /// </summary>
    /// <param name="methodNamesRule">Function that receives method name context and returns new method name.</param>
    /// <returns>Self-type instance for method chaining with additional Http-specific configuration.</returns>
    TSelf WithMethodNames(Func<IMethodNameContext, string> methodNamesRule);

    /// <summary>
    /// Configures automatic documentation generation from OpenAPI specifications.
    /// </summary>
    /// <returns>The builder instance for chaining.</returns>
    TSelf WithDocumentation();

    /// <summary>
    /// Configures the options object parameter transformation threshold for optimal readability.
    /// When a method has more parameters than this threshold, generates options object pattern.
    ///
    /// Example:
    /// <code>WithOptionsObjectThreshold(3)</code> - Methods with >3 parameters use options object
    /// </summary>
    /// <param name="threshold">Maximum number of parameters before using options object pattern.</param>
    /// <returns>The builder instance for chaining.</returns>
    TSelf WithOptionsObjectThreshold(int threshold);
}
