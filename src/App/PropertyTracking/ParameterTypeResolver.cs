/*
 * Narrows a list of candidate types with the configured naming rules in two passes. Each rule with
 * a TypePredicate claims the candidates it matches, removes them from the list and may narrow them
 * by its own patterns. The remaining rules' patterns and predicates are pooled. If any exist, only
 * candidates matching at least one are kept; otherwise every remaining candidate passes. Claimed
 * types always come after the kept candidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class ParameterTypeResolver : IParameterTypeFilter
    {
        private readonly ContextRegistration projectConfigurationProvider;

        public ParameterTypeResolver(ContextRegistration projectConfigurationProvider)
        {
            this.projectConfigurationProvider = projectConfigurationProvider;
        }

        public List<Type> FilterTypes(List<Type> defaultTemplates)
        {
            var additonalTemplates = new List<Type>();

            foreach (var template in projectConfigurationProvider.NamingRules.Where(_ => _.TypePredicate is not null))
            {
                var enabledTemplates = defaultTemplates
                    .Where(_ => IsEnableWhenMatch(new List<Func<Type, bool>> { template.TypePredicate! }, _))
                    .ToList();

                // Removing claimed types means a later predicate rule never sees them, so rule
                // order decides which rule gets a type; types dropped at the narrowing step below
                // are left out of the result entirely.
                defaultTemplates = defaultTemplates
                    .Where(_ => !enabledTemplates.Any(e => TypeExtensions.IsEquivalentTo(e, _)))
                    .ToList();

                // A rule with no patterns or extra predicates keeps everything its predicate
                // matched.
                var done = template.TypePatterns.Any() || template.TypePredicates.Any() || template.NamespacePatterns.Any()
                    ? enabledTemplates.Where(_ => MatchesNamespaceOrName(template, _)).ToList()
                    : enabledTemplates;

                additonalTemplates.AddRange(done);
            }

            var selectedTemplates = projectConfigurationProvider.NamingRules.Where(_ => _.TypePredicate is null)
                .ToList();

            var includeMatchers = selectedTemplates.SelectMany(_ => _.TypePatterns).ToList();
            var excludeMatchers = selectedTemplates.SelectMany(_ => _.NamespacePatterns).ToList();
            var predicates = selectedTemplates.SelectMany(_ => _.TypePredicates).ToList();

            var isAnyDefaultsEnabled = includeMatchers.Any() || excludeMatchers.Any() || predicates.Any();

            if (isAnyDefaultsEnabled)
            {
                var enabled = defaultTemplates.Where(_ => IsAllowedType(_, includeMatchers, excludeMatchers, predicates))
                    .Concat(additonalTemplates)
                    .ToList();

                additonalTemplates = enabled;
            }

            // Example: candidates [A, B], one predicate rule matching A and no other rules give
            // additonalTemplates [A], candidates [B] and nothing pooled, so the result is [B, A].
            if (!isAnyDefaultsEnabled)
            {
                return defaultTemplates.Concat(additonalTemplates).ToList();
            }

            return additonalTemplates;
        }

        private static Type RealTypeOrTheInterfaceImpl(Type _)
        {
            return _ is ItemSink template ? template.UnderlyingType : _;
        }

        private bool IsAllowedType(Type type,
                                   List<NamedEntry> includeMatchers,
                                   List<NamedEntry> excludeMatchers,
                                   List<Func<Type, bool>> predicates)
        {
            // Regex.Match is unanchored, so a pattern hits anywhere in the name. Name patterns are
            // tried on the full name (only when Namespace is set) and on the name without its
            // generic suffix, and a namespace match admits a type just as a name match does.
            // Patterns test the type as passed, while predicates see the unwrapped ItemSink type.
            return includeMatchers.Any(_ => type.Namespace != null && Regex.Match(type.Name, _.GetName()).Success)
                   || excludeMatchers.Any(_ => type.Namespace != null && Regex.Match(type.Namespace, _.GetName()).Success)
                   || includeMatchers.Any(_ => Regex.Match(RemoveGenericPart(type.Name), _.GetName()).Success)
                   || IsEnableWhenMatch(predicates, type);
        }

        private bool MatchesNamespaceOrName(TypeRule rule, Type type)
        {
            return rule.NamespacePatterns.Any(_ => type.Namespace != null && Regex.Match(type.Namespace, _.GetName()).Success)
                   || rule.TypePatterns.Any(_ => Regex.Match(RemoveGenericPart(type.Name), _.GetName()).Success)
                   || IsEnableWhenMatch(rule.TypePredicates, type);
        }

        private bool IsEnableWhenMatch(IEnumerable<Func<Type, bool>> types, Type _)
        {
            // An empty predicate sequence yields false, and the first predicate returning true
            // ends the loop.
            var typeToMatch = RealTypeOrTheInterfaceImpl(_);

            if (types.Any())
            {
                foreach (var type in types)
                {
                    if (type(typeToMatch))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Cuts at the first backtick, so "Dictionary`2" becomes "Dictionary"; a name without one
        /// comes back unchanged.
        /// </summary>
        private static string RemoveGenericPart(string nameString)
        {
            var firstBacktick = nameString.IndexOf('`');

            if (firstBacktick <= -1)
            {
                return nameString;
            }

            return nameString.Substring(0, firstBacktick);
        }
    }
}
