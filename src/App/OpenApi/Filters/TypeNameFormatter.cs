/*
 * Builds display names for types and properties. The name has an interface "I" prefix removed, is
 * cut at the generic backtick, and then goes through regex replacements from the shared context:
 * first the global name replacements, then the rules whose type predicate matches.
 * EmptyNameResolver returns a new empty list for any input.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace App.OpenApi.Filters
{
    internal class TypeNameFormatter : Annotations.ITypeNamer
    {
        private readonly Annotations.ContextRegistration context;

        public TypeNameFormatter(Annotations.ContextRegistration context)
        {
            this.context = context;
        }

        public string GetName (System.Type type)
        {
            return FormatName(type, type.Name);
        }

        /// <summary>
        /// Uses the property's own name, but the property type drives the interface check and the
        /// rule predicates.
        /// </summary>
        public string FormatName (System.Reflection.PropertyInfo property)
        {
            return FormatName(property.PropertyType, property.Name);
        }

        private string FormatName (System.Type type, string name)
        {
            // An interface named "IOrderService" becomes "OrderService", while one named "Index"
            // keeps its name because 'n' is lowercase.
            if (type.IsInterface && name.StartsWith("I", System.StringComparison.InvariantCulture) && char.IsUpper(name[1]))
            {
                name = name.Substring(1);
            }

            // "List`1" becomes "List"; type arguments are not added to the name.
            int tickIndex = name.IndexOf('`');
            name = tickIndex > -1 ? name.Substring(0, tickIndex) : name;

            if (context.GetNameReplacements().Any())
            {
                // Each name acts as a regex pattern and its alias as the replacement, applied in
                // order, so later patterns see earlier results.
                name = context.GetNameReplacements()
                    .Aggregate(name, (current, replacement) => Regex.Replace(current, replacement.GetName(), replacement.GetAlias()));
            }

            if (context.NamingRules.Any())
            {
                // Rules with a null predicate apply to every type.
                name = context.NamingRules
                    .Where(rule => rule.TypePredicate == null || rule.TypePredicate(type))
                    .SelectMany(rule => rule.TypeRules)
                    .Aggregate(name, (current, replacement) => Regex.Replace(current, replacement.GetName(), replacement.GetAlias()));
            }

            return name;
        }
    }

    internal class EmptyNameResolver : Annotations.IImportNameResolver
    {
        public System.Collections.Generic.List<string> ResolveNames (System.Collections.Generic.IEnumerable<System.Type> types)
        {
            return new System.Collections.Generic.List<string>();
        }

        public System.Collections.Generic.List<string> ResolveNames (string name)
        {
            return new System.Collections.Generic.List<string>();
        }
    }
}
