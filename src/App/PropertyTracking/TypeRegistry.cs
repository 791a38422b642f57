/*
 * Keeps a duplicate-free list of registered types, storing generic types by their open definition
 * and skipping generic parameters declared on generic type definitions.
 */
namespace App.PropertyTracking
{
    internal class TypeRegistry : App.Extensions.IProjectContext
    {
        readonly System.Collections.Generic.List<System.Type> types = new System.Collections.Generic.List<System.Type>();

        public void Register
            (
                System.Type type
            )
        {
            if (type.IsGenericParameter && type.DeclaringType?.IsGenericTypeDefinition == true)
            {
                return;
            }

            // List<int> and List<string> both become List<>, so they share one entry.
            var definition = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            if (!types.Contains(definition))
            {
                types.Add(definition);
            }
        }

        public void Clear()
        {
            types.Clear();
        }

        /// <summary>
        /// Exposes the live list, so later Register or Clear calls show through it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Type> Types => types;
    }
}
