using System;
using System.Linq;
using App.Extensions;

namespace App.Files
{
    internal class ObjectFactory : IObjectFactory
    {
        /// <summary>
        /// Returns null on any failure: no matching constructor, a throwing constructor, or no
        /// concrete type found. Callers must handle null.
        /// </summary>
        public object CreateInstance(System.Type schema, object[] parameters)
        {
            try
            {
                if (schema.IsAbstract || schema.IsInterface)
                {
                    schema = GetConcreteType(schema);
                }

                // Non-public constructors are matched too.
                return System.Activator.CreateInstance(schema, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance, null, parameters, null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Picks the first non-abstract class in any loaded assembly that is assignable to schema. The choice
        /// depends on assembly and type order, and null here makes the caller return null.
        /// </summary>
        private static System.Type GetConcreteType(System.Type schema)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(x => x.GetTypes())
                .FirstOrDefault(type => type.IsClass && !type.IsAbstract && schema.IsAssignableFrom(type));
        }
    }
}
