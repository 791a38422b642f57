/*
 * Rebuilds a target's type arguments and property bindings from the source's generic type and a
 * sequence of references. It first records which source properties have a type equal to one of the
 * source's generic arguments, removing any matching binding from the target. It then walks the
 * references in order, adding each reference's type as a type argument and underlying type. For
 * each position that matched a property, it adds either a replacement config, when no binding
 * existed, or a rebuilt binding that keeps the old optional flag.
 */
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
        public static void MapProperties(IEnumerable<ITypeReference> references, ItemResolution source, ItemResolution target)
        {
            Type[] typeArguments = source.Relationship.GetGenericArguments();
            PropertyInfo[] properties = source.Relationship.GetProperties();

            // Clearing first means the loop below rebuilds TypeArguments and ClrUnderlyingTypes
            // from the references alone.
            target.TypeArguments().Clear();
            target.ClrUnderlyingTypes().Clear();
            target.ClrTypes().Clear();

            // Keyed by generic-argument position. Each value holds the property, whether no
            // binding existed, and the old binding's optional flag, which is false when new.
            Dictionary<int, Tuple<PropertyInfo, bool, bool>> indexByArgument
                 = new Dictionary<int, Tuple<PropertyInfo, bool, bool>>();

            foreach (PropertyInfo property in properties)
            {
                // Two properties of the same argument type give the same index, and the Add below
                // then throws ArgumentException on the duplicate key.
                int index = Array.IndexOf(typeArguments, property.PropertyType);
                if (index > -1)
                {
                    PropertyBinding existing = target.PropertyMappings.Find(binding =>
                        binding.GetProperty() == property);
                    bool isNew = true;
                    if (existing != null)
                    {
                        isNew = false;
                        // An existing binding is removed here and recreated below with its
                        // optional flag, so it is replaced rather than duplicated.
                        target.PropertyMappings.Remove(existing);
                    }

                    indexByArgument.Add(
                        index,
                        new Tuple<PropertyInfo, bool, bool>(
                            property,
                            isNew,
                            existing?.GetIsOptional() ?? false));
                }
            }

            ITypeReference[] items
                = references.ToArray();

            // Reference position i is paired with generic-argument index i, so the second
            // reference pairs with a property typed as the source's second type argument.
            for (int i = 0;
                i < items.Count();
                i++)
            {
                // ITypeReference is an interface, so a reference that is not a RecordWrapper makes
                // this cast throw InvalidCastException.
                ItemSink sink =
                    ((RecordWrapper)items[i]).Source.Relationship;
                Type argumentType = sink;

                target.TypeArguments().Add(argumentType);
                target.ClrUnderlyingTypes().Add(argumentType);

                if (indexByArgument.ContainsKey(i))
                {
                    (PropertyInfo property, bool isNew, bool isOptional)
                        = indexByArgument[i];
                    string propertyName
                        = property.Name;
                    // The new accessor is built on the target's relationship and this reference's
                    // type, under the same property name.
                    if (isNew)
                    {
                        target.ReplacePropertyConfigs.Add(
                            new PropertyDescriptor(
                                property,
                                new PropertyAccessor(
                                    target.Relationship,
                                    sink,
                                    propertyName)));
                    }
                    else
                    {
                        target.PropertyMappings.Add(
                            new PropertyBinding(
                                new PropertyAccessor(
                                    target.Relationship,
                                    sink,
                                    propertyName),
                                isOptional));
                    }
                }
            }
        }
    }
}
