/*
 * Copies per-type settings from conventions into a type's resolution, invoking each convention's
 * selectors with the type and passing the results to the resolution's setters and lists.
 */
using System;
using System.Collections.Generic;
using Annotations;
using Builders;

namespace App.Files
{
    internal class ConventionApplier : IEntityConvention
    {
        public void ApplyConventions(Type type, ItemResolution typeConfiguration, List<TypeConvention> configurations)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeConfiguration == null) throw new ArgumentNullException(nameof(typeConfiguration));
            // A null convention list is a no-op rather than an error.
            if (configurations == null) return;

            foreach (TypeConvention configuration in configurations)
            {
                // AnnotationConfigs records applied conventions, so a convention listed twice, or
                // passed again later, is applied only once.
                if (!typeConfiguration.AnnotationConfigs.Contains(configuration))
                {
                    this.ApplyConvention(type, typeConfiguration, configuration);

                    typeConfiguration.AnnotationConfigs.Add(configuration);
                }
            }
        }

        private void ApplyConvention(Type type, ItemResolution typeConfiguration, TypeConvention configuration)
        {
            typeConfiguration.SetNamePrefix(configuration.NameSelector?.Invoke(type));

            // A missing selector adds an empty array, so these lists never receive null, while the
            // scalar setters get null instead.
            typeConfiguration.GetAliases().AddRange(configuration.AliasSelector?.Invoke(type) ?? Array.Empty<string>());
            typeConfiguration.GetColumnNames().AddRange(configuration.GroupSelector?.Invoke(type) ?? Array.Empty<string>());

            typeConfiguration.SetTableName(configuration.NamespaceSelector?.Invoke(type));

            typeConfiguration.SetSchemaName(configuration.FullNameSelector?.Invoke(type));
            typeConfiguration.SetDatabaseGeneratedOption(configuration.FactorySelector?.Invoke(type));

            typeConfiguration.AttributeConfigs.AddRange(configuration.MemberSelector?.Invoke(type) ?? Array.Empty<ItemSetBase>());

            // SetTableName is called a second time, with the path selector's result, after the
            // namespace selector's call.
            typeConfiguration.SetTableName(configuration.PathSelector?.Invoke(type));
        }
    }
}
