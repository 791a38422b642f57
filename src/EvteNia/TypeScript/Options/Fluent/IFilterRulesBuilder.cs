using System;

namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Provides the ability to manage the filter rules used by the library.
    /// </summary>
    public interface IFilterRulesBuilder
    {
        /// <summary>
        /// Excludes the type specified. Useful for removing primitive wrapper types from the generated output.
        /// </summary>
        /// <typeparam name="T">The type to exclude.</typeparam>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder ExcludeTypes<T>();

        /// <summary>
        /// Excludes the types specified.
        /// </summary>
        /// <param name="types">The types to exclude.</param>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder ExcludeTypes(params Type[] types);

        /// <summary>
        /// Excludes types with the specified types.
        /// </summary>
        /// <param name="typeNames">The names of the types to exclude.</param>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames);

        /// <summary>
        /// Adds a pattern based rule that matches type names based on the specified pattern. The asterix (*) character 
        /// can be used as a wildcard.
        /// </summary>
        /// <example>
        /// <code>rules.MatchTypes("HomeAssistant.*")</code>
        /// </example>
        /// <param name="pattern">The pattern to match for.</param>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder MatchTypes(string pattern);

        /// <summary>
        /// Adds a custom predicate based rule that matches types. 
        /// </summary>
        /// <example>
        /// <code>rules.MatchTypes(type => type.Namespace.StartsWith("HomeAssistant"))</code>
        /// </example>
        /// <param name="predicate">The predicate to use.</param>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate);

        /// <summary>
        /// Adds a pattern based rule that matches type names based on the specified pattern. The asterix (*) character 
        /// can be used as a wildcard.
        /// </summary>
        /// <example>
        /// <code>rules.MatchNamespaces("Dapper")</code>
        /// </example>
        /// <param name="pattern">The pattern to match for.</param>
        /// <returns>The builder.</returns>
        IFilterRulesBuilder MatchNamespaces(string pattern);
    }
}
