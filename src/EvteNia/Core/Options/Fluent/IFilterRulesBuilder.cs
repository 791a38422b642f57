using System;
using System.Linq;
using EvteNia.Core.Options.Fluent;


namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring inclusion/exclusion filtering rules.
/// Enables users to filter WHICH types are eligible for generation.
/// </summary>
public interface IFilterRulesBuilder
{
        /// <summary>
    /// Excludes a specific type from generation.
    /// Example: options.FilterRules(f => f.ExcludeTypes<Pet>());
    /// </summary>
    /// <typeparam name="T">The .NET type to exclude from generation.</typeparam>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder ExcludeTypes<T>();

    /// <summary>
    /// Excludes specific types from generation.
    /// Users specify .NET Type objects to exclude.
    /// </summary>
    /// <param name="types">Array of .NET Type objects to exclude from generation.</param>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder ExcludeTypes(params Type[] types);

    /// <summary>
    /// Excludes types by name patterns (useful for broad exclusions).
    /// Supports wildcards and regex patterns for flexible type name matching.
    /// </summary>
    /// <param name="typeNames">Array of type name patterns to exclude.</param>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames);

    /// <summary>
    /// Includes only types matching a specific pattern (inverse filtering).
    /// When specified, only matching types will be eligible for generation.
    /// </summary>
    /// <param name="pattern">Pattern to match against type names (supports wildcards and regex).</param>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder MatchTypes(string pattern);

    /// <summary>
    /// Includes only types that satisfy a predicate function.
    /// Provides maximum flexibility for complex type matching logic.
    /// </summary>
    /// <param name="predicate">Function to determine if a type should be included.</param>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate);

    /// <summary>
    /// Includes only types in specified namespaces.
    /// Useful for restricting generation to specific namespace hierarchies.
    /// </summary>
    /// <param name="pattern">Namespace pattern to include.</param>
    /// <returns>The same builder instance for identical method chaining.</returns>
    IFilterRulesBuilder MatchNamespaces(string pattern);
}
