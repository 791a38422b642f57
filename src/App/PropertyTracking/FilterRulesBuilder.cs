using System;
using Annotations;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Filtering rules builder for configuration via fluent API.
    /// </summary>
    internal class FilterRulesBuilder : IFilterRulesBuilder
    {
        /// <summary>
        /// Holds no state of its own. Every rule is appended to the shared configuration, and
        /// earlier rules are kept.
        /// </summary>
        private readonly ContextRegistration _configuration;

        public FilterRulesBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Types matching to provided type.
        /// </summary>
        /// <typeparam name="T">Type, one of migration types.</typeparam>
        /// <returns></returns>
        public IFilterRulesBuilder ExcludeTypes<T>()
        {
            _configuration.ExcludedTypes.Add(typeof(T));
            return this;
        }

        /// <summary>
        /// Types matched to provided list of types.
        /// </summary>
        /// <param name="types">List of excluding types.</param>
        public IFilterRulesBuilder ExcludeTypes(params Type[] types)
        {
            // An empty argument list adds nothing. Each type is appended as given.
            foreach (var type in types)
                _configuration.ExcludedTypes.Add(type);

            return this;
        }

        /// <summary>
        /// Types matched to provided list of type names.
        /// </summary>
        /// <param name="typeNames">List of excluding type names.</param>
        public IFilterRulesBuilder ExcludeTypesByName(params string[] typeNames)
        {
            // Names are matched as given. Unlike MatchTypes, they are not treated as patterns.
            foreach (var typeName in typeNames)
                _configuration.ExcludedTypeNames.Add(typeName);

            return this;
        }

        /// <summary>
        /// Types with names matching to provided regex pattern.
        /// </summary>
        /// <param name="pattern">Regex pattern definition.</param>
        public IFilterRulesBuilder MatchTypes(string pattern)
        {
            // Each call adds another pattern alongside the existing ones.
            _configuration.MatchTypeNames.Add(new NamedEntry(pattern));
            return this;
        }

        /// <summary>
        /// Types matched to provided basic expressions.
        /// </summary>
        /// <param name="predicate">Function defining matching.</param>
        public IFilterRulesBuilder MatchTypes(Func<Type, bool> predicate)
        {
            // Predicates are appended to a list, unlike the single-slot predicates on
            // GenerationBuilder, which a later call replaces.
            _configuration.MatchTypePredicates.Add(predicate);
            return this;
        }

        /// <summary>
        /// Types in namespaces matching to provided regex pattern.
        /// </summary>
        /// <param name="pattern">Regex pattern definition.</param>
        public IFilterRulesBuilder MatchNamespaces(string pattern)
        {
            // Matched against namespaces, not type names. Each call adds another pattern.
            _configuration.MatchNamespaces.Add(new NamedEntry(pattern));
            return this;
        }
    }
}
