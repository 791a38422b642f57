namespace Builders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using App.Extensions;
    using Configuration;

    internal class PropertyMapper
    {
        /// <summary>
        /// Rebuilds the target's argument types, referenced types and property mappings from the
        /// given references, matched by position against the source type's generic arguments.
        /// </summary>
        public static void MapProperties(IEnumerable<ITypeReference> references, ItemResolution source, ItemResolution target)
        {
            Type[] typeArguments = source.Type.GetGenericArguments();
            PropertyInfo[] properties = source.Type.GetProperties();

            // Cleared first so that repeated calls do not pile up stale entries.
            target.GetArgumentTypes().Clear();
            target.GetReferencedTypes().Clear();
            target.GetDependencies().Clear();

            Dictionary<int, Tuple<PropertyInfo, bool>> indexByArgument
                 = new Dictionary<int, Tuple<PropertyInfo, bool>>();

            foreach (PropertyInfo property in properties)
            {
                // Only properties whose type is exactly one of the generic arguments are mapped;
                // if two share the same argument, Add throws on the duplicate index.
                int index = Array.IndexOf(typeArguments, property.PropertyType);
                if (index > -1)
                {
                    PropertyBinding existing = target.Bindings.Find(binding =>
                        binding.GetProperty() == property);
                    bool isNew = true;
                    if (existing != null)
                    {
                        isNew = false;
                        // An existing binding is removed here and recreated below, so it is
                        // replaced rather than duplicated.
                        target.Bindings.Remove(existing);
                    }

                    indexByArgument.Add(
                        index,
                        new Tuple<PropertyInfo, bool>(
                            property,
                            isNew));
                }
            }

            ITypeReference[] items
                = references.ToArray();

            // Reference i fills generic argument i; for example the second reference supplies the
            // type of the property declared as the second argument.
            for (int i = 0;
                i < items.Count();
                i++)
            {
                // Every reference must be a RecordWrapper, or the cast throws.
                ItemSink sink =
                    ((RecordWrapper)items[i]).Source.Type;
                Type argumentType = sink;

                target.GetArgumentTypes().Add(argumentType);
                target.GetReferencedTypes().Add(argumentType);

                if (indexByArgument.ContainsKey(i))
                {
                    (PropertyInfo property, bool isNew)
                        = indexByArgument[i];
                    string propertyName
                        = property.Name;
                    // Properties that had no binding get a new descriptor; those that did get a
                    // fresh binding instead.
                    if (isNew)
                    {
                        target.Descriptors.Add(
                            new PropertyDescriptor(
                                property,
                                new PropertyAccessor(
                                    target.Type,
                                    sink,
                                    propertyName)));
                    }
                    else
                    {
                        target.Bindings.Add(
                            new PropertyBinding(
                                new PropertyAccessor(
                                    target.Type,
                                    sink,
                                    propertyName),
                                false));
                    }
                }
            }
        }
    }
}
