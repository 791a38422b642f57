/*
 * Holds optional per-type delegates that pick a name, namespace, full name, aliases, groups,
 * members, a path and a DefaultValue, plus a filter and the set of types to scan. Every property
 * starts null.
 */
#nullable enable
namespace Annotations
{
    internal class TypeConvention
    {
        /// <summary>
        /// Only code in the same assembly can assign this; other members can be set by anyone.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Type>? TypesToScan { get; internal set; }
        public System.Func<System.Type, bool>? TypeFilter { get; set; }
        public System.Func<System.Type, string>? NameSelector { get; set; }
        public System.Func<System.Type, string>? NamespaceSelector { get; set; }
        public System.Func<System.Type, string>? FullNameSelector { get; set; }
        public System.Func<System.Type, System.Collections.Generic.IEnumerable<string>>? AliasSelector { get; set; }
        public System.Func<System.Type, System.Collections.Generic.IEnumerable<string>>? GroupSelector { get; set; }
        public System.Func<System.Type, System.Collections.Generic.IEnumerable<ItemSetBase>>? MemberSelector { get; set; }
        public System.Func<System.Type, string>? PathSelector { get; set; }
        public System.Func<System.Type, App.Extensions.DefaultValue>? FactorySelector { get; set; }
    }
}
