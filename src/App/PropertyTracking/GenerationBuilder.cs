using System;
using System.Reflection;
using Annotations;
using App.Extensions;
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Generation builder for configuration via fluent API.
    /// </summary>
    internal class GenerationBuilder : IGenerationBuilder
    {
        private readonly ContextRegistration _configuration;

        public GenerationBuilder(ContextRegistration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Generate interfaces with the provided setting.
        /// </summary>
        /// <param name="interfaceGeneration">Setting of interface generation.</param>
        public IGenerationBuilder WithGenerationSettings(GenerationSettings interfaceGeneration)
        {
            // These four methods write the same setting, so the last call wins.
            _configuration.InterfaceGeneration = interfaceGeneration;
            return this;
        }

        /// <summary>
        /// Generate interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder WithUnionTypes()
        {
            // With no argument this means OnlyWhenNotExistent, not Always.
            _configuration.InterfaceGeneration = GenerationSettings.OnlyWhenNotExistent;
            return this;
        }

        /// <summary>
        /// Always overwrite interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder WithLiteralTypes()
        {
            _configuration.InterfaceGeneration = GenerationSettings.Always;
            return this;
        }

        /// <summary>
        /// Don't generate interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder WithAliasTypes()
        {
            _configuration.InterfaceGeneration = GenerationSettings.None;
            return this;
        }

        /// <summary>
        /// Expect unified interface for all services.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder WithDictionaryTypes()
        {
            // A flag with no setter for false. Once set through this builder, it stays set.
            _configuration.UnifiedDependencies = true;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Service.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation service.</param>
        public IGenerationBuilder WithDynamicTemplates(Func<Type, bool> predicate)
        {
            // Single slot: a second call replaces the earlier predicate instead of combining with
            // it. The same holds for WithClassResolver and WithPropertyResolver.
            _configuration.ShouldIncludeType = predicate;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Response.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation response.</param>
        public IGenerationBuilder WithClassResolver(Func<Type, bool> predicate)
        {
            _configuration.ShouldExcludeType = predicate;
            return this;
        }

        /// <summary>
        /// Defines the generation mode.
        /// </summary>
        /// <param name="generationMode">Generation mode.</param>
        public IGenerationBuilder WithGenerationStrategy(GenerationOption generationMode)
        {
            // Replaces any mode set before.
            _configuration.GenerationMode = generationMode;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Client.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation client.</param>
        public IGenerationBuilder WithPropertyResolver(Func<Type, bool> predicate)
        {
            _configuration.ShouldRenameType = predicate;
            return this;
        }

        /// <summary>
        /// Defines which constructor of a type is used.
        /// </summary>
        /// <param name="constructorResolver">Lambda expression selecting the constructor.</param>
        public IGenerationBuilder WithClassFilter(Func<Type, ConstructorInfo> constructorResolver)
        {
            // Replaces any earlier resolver. Null is stored as given.
            _configuration.ConstructorSelector = constructorResolver;
            return this;
        }
    }
}
