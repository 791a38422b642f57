using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class TypeFilter : ITypeFilter
    {
        private readonly ContextRegistration _contextRegistration;

        public TypeFilter(ContextRegistration contextRegistration)
        {
            _contextRegistration = contextRegistration;
        }

        /// <summary>
        /// A type is excluded by an equivalent ignored type, or by its simple Name, which ignores
        /// the namespace. A generic type is also excluded by its open definition: ignoring
        /// List&lt;&gt; excludes List&lt;int&gt;. A property that takes its type from a mapping or
        /// template has no CLR type, and is never excluded.
        /// </summary>
        public bool IsExcluded(System.Type type)
        {
            return _contextRegistration.ExcludedTypes.Any(x => TypeExtensions.IsEquivalentTo(x, type))
                || _contextRegistration.ExcludedTypeNames.Contains(type?.Name)
                || (type?.IsGenericType == true && _contextRegistration.ExcludedTypes.Contains(type.GetGenericTypeDefinition()));
        }
    }
}
