/*
 * Registers per-type generation templates through a fluent API. Each WithDynamicServices call
 * creates a TypeConvention bound to a type filter. It hands a nested builder to the caller's
 * callback, which fills in that convention's selector functions, and then appends the convention
 * to the shared configuration. Calls accumulate, so each call adds a separate convention instead
 * of replacing an earlier one.
 */
using System;
using System.Collections.Generic;
using Annotations;
using App.Extensions;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Dynamic template builder for configuration via fluent API.
    /// </summary>
    internal class DynamicTemplateBuilder : IDynamicTemplateBuilder
    {
        private readonly ContextRegistration _configuration;

        public DynamicTemplateBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public IDynamicTemplateBuilder WithDynamicServices(Func<Type, bool> appliesTo, Action<GeneratedTemplate> configure)
        {
            // Only the filter is required. A null configure callback still registers a convention
            // that has just its filter set.
            if (appliesTo == null)
                throw new ArgumentNullException(nameof(appliesTo));

            var dynamicTemplate = new TypeConvention() { TypeFilter = appliesTo };

            var transformerBuilder = new TemplateRuleBuilder(dynamicTemplate);
            configure?.Invoke(transformerBuilder);

            // This runs after configure, so if the callback throws, the convention is never added.
            _configuration.DynamicTemplates.Add(dynamicTemplate);
            return this;
        }

        /// <summary>
        /// Builder for defining line transformers.
        /// </summary>
        private class TemplateRuleBuilder : GeneratedTemplate
        {
            /// <summary>
            /// Every setter writes straight into this convention object. A builder kept past the
            /// callback would still change the registered entry.
            /// </summary>
            private readonly TypeConvention _dynamicTemplate;

            public TemplateRuleBuilder(TypeConvention dynamicTemplate)
            {
                _dynamicTemplate = dynamicTemplate;
            }

            /// <summary>
            /// The WithColumnProvider overloads are chosen by delegate type. This one, returning a
            /// string sequence, sets AliasSelector; the others set MemberSelector, NameSelector and
            /// FactorySelector.
            /// </summary>
            public GeneratedTemplate WithColumnProvider(Func<Type, IEnumerable<string>> addingLines)
            {
                _dynamicTemplate.AliasSelector = addingLines;
                return this;
            }

            /// <summary>
            /// This has the same delegate type as the overload above, but it sets GroupSelector
            /// instead. A repeated call replaces the earlier selector.
            /// </summary>
            public GeneratedTemplate WithAliasProvider(Func<Type, IEnumerable<string>> addingLines)
            {
                _dynamicTemplate.GroupSelector = addingLines;
                return this;
            }

            public GeneratedTemplate WithColumnProvider(Func<Type, IEnumerable<ItemSetBase>> transformers)
            {
                _dynamicTemplate.MemberSelector = transformers;
                return this;
            }

            public GeneratedTemplate WithColumnProvider(Func<Type, string> typeTranslator)
            {
                _dynamicTemplate.NameSelector = typeTranslator;
                return this;
            }

            /// <summary>
            /// This sets NamespaceSelector, unlike the string-returning WithColumnProvider
            /// overload, which sets NameSelector.
            /// </summary>
            public GeneratedTemplate WithAliasProvider(Func<Type, string> propertyTranslator)
            {
                _dynamicTemplate.NamespaceSelector = propertyTranslator;
                return this;
            }

            public GeneratedTemplate WithTitleFormatter(Func<Type, string> methodTranslator)
            {
                _dynamicTemplate.FullNameSelector = methodTranslator;
                return this;
            }

            public GeneratedTemplate WithSchemaFormatter(Func<Type, string> pathTranslator)
            {
                _dynamicTemplate.PathSelector = pathTranslator;
                return this;
            }

            public GeneratedTemplate WithColumnProvider(Func<Type, DefaultValue> pathTranslator)
            {
                _dynamicTemplate.FactorySelector = pathTranslator;
                return this;
            }
        }
    }
}
