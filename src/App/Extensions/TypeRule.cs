/*
 * Holds one set of type-selection settings: a single predicate, a list of predicates, and paired
 * pattern and replacement lists for type names and namespaces. Only TypePredicate starts null;
 * every list starts empty.
 */
using System;
using System.Collections.Generic;
using Annotations;
using App.Files;

namespace App.Extensions
{
    internal class TypeRule
    {
        public Func<Type, bool> TypePredicate { get; set; }

        public List<NamedEntry> TypePatterns { get; set; } = new List<NamedEntry>();

        public List<RegexReplacement> TypeRules { get; set; } = new List<RegexReplacement>();

        public List<NamedEntry> NamespacePatterns { get; set; } = new List<NamedEntry>();

        public List<RegexReplacement> NamespaceRules { get; set; } = new List<RegexReplacement>();

        public List<Func<Type, bool>> TypePredicates { get; set; } = new List<Func<Type, bool>>();
    }
}
