/*
 * Fills a single TypeRule passed in at construction and shared with whoever created the builder.
 * Each Add method appends to that rule's lists and returns the same builder so calls can chain.
 * The Excluded variants write to NamespacePatterns and NamespaceRules. The others write to
 * TypePatterns, TypePredicates and TypeRules.
 */
using System;
using Annotations;
using App.Extensions;
using App.Files;

namespace App.PropertyTracking
{
    internal class ConstructorRuleBuilder : IConstructorRuleBuilder
    {
        private readonly TypeRule rule;

        public ConstructorRuleBuilder(TypeRule rule) => this.rule = rule;

        public IConstructorRuleBuilder AddNamePattern(string name)
        {
            rule.TypePatterns.Add(new NamedEntry(name));
            return this;
        }

        public IConstructorRuleBuilder AddNamePatternWithMapping(string name, string replacement)
        {
            // The name is stored twice: as a pattern for matching and as the regex side of a
            // replacement paired with the given text.
            rule.TypePatterns.Add(new NamedEntry(name));
            rule.TypeRules.Add(new RegexReplacement(name, replacement));
            return this;
        }

        public IConstructorRuleBuilder AddTypePredicate(Func<Type, bool> predicate)
        {
            rule.TypePredicates.Add(predicate);
            return this;
        }

        public IConstructorRuleBuilder AddNameMapping(string name, string replacement)
        {
            rule.TypeRules.Add(new RegexReplacement(name, replacement));
            return this;
        }

        public IConstructorRuleBuilder AddExcludedNamePattern(string name)
        {
            rule.NamespacePatterns.Add(new NamedEntry(name));
            return this;
        }

        public IConstructorRuleBuilder AddExcludedNamePatternWithMapping(string name, string replacement)
        {
            rule.NamespacePatterns.Add(new NamedEntry(name));
            rule.NamespaceRules.Add(new RegexReplacement(name, replacement));
            return this;
        }

        public IConstructorRuleBuilder AddExcludedNameMapping(string name, string replacement)
        {
            rule.NamespaceRules.Add(new RegexReplacement(name, replacement));
            return this;
        }

        /// <summary>
        /// Replaces rather than appends and returns nothing, so it ends a chain; a non-null value
        /// here sends the rule into the predicate pass of ParameterTypeResolver.FilterTypes.
        /// </summary>
        public void SetTypePredicate(Func<Type, bool> predicate)
        {
            rule.TypePredicate = predicate;
        }
    }
}
