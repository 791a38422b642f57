using System;
using System.Collections.Generic;
using Annotations;
using Builders;

namespace App.Files
{
    internal class ConventionApplier : IEntityConvention
    {
        [ByteValue(1)]
        public void ApplyConventions(Type type, ItemResolution typeConfiguration, List<TypeConvention> configurations)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeConfiguration == null) throw new ArgumentNullException(nameof(typeConfiguration));
            // A null list means there is nothing to apply, so it is not an error.
            if (configurations == null) return;

            foreach (TypeConvention configuration in configurations)
            {
                // Skips conventions already recorded for this type, so calling this repeatedly
                // with the same list applies each one once.
                if (!typeConfiguration.AppliedConfigurations.Contains(configuration))
                {
                    this.ApplyConvention(type, typeConfiguration, configuration);

                    // Recorded only after a successful apply, so a convention that throws is not
                    // marked and is tried again on the next call.
                    typeConfiguration.AppliedConfigurations.Add(configuration);
                }
            }
        }

        [ByteValue(1)]
        private void ApplyConvention(Type type, ItemResolution typeConfiguration, TypeConvention configuration)
        {
            typeConfiguration.SetComponentName(configuration.SetComponentName?.Invoke(type));

            // A missing delegate, or one that returns null, adds nothing to the list.
            typeConfiguration.GetFilters().AddRange(configuration.AddFilters?.Invoke(type) ?? Array.Empty<string>());
            typeConfiguration.GetIgnoreGenerations().AddRange(configuration.AddIgnoreGenerations?.Invoke(type) ?? Array.Empty<string>());

            typeConfiguration.SetModule(configuration.SetModule?.Invoke(type));

            typeConfiguration.SetIgnoreBaseTypeGenerator(configuration.SetIgnoreBaseTypeGenerator?.Invoke(type));
            typeConfiguration.SetCreateImplementation(configuration.SetCreateImplementation?.Invoke(type));

            typeConfiguration.PropertyAttributeModifiers.AddRange(configuration.AddPropertyAttributeModifier?.Invoke(type) ?? Array.Empty<ItemSetBase>());

            typeConfiguration.SetModule(configuration.SetImplementationDocComment?.Invoke(type));
        }
    }
}
