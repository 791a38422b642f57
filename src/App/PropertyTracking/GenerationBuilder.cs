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
        public IGenerationBuilder Interfaces(GenerationSettings interfaceGeneration)
        {
            // All four Interfaces methods write the same setting, so the last call wins.
            _configuration.InterfaceGeneration = interfaceGeneration;
            return this;
        }

        /// <summary>
        /// Generate interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder Interfaces()
        {
            // With no argument this means OnlyWhenNotExistent, not Always.
            _configuration.InterfaceGeneration = GenerationSettings.OnlyWhenNotExistent;
            return this;
        }

        /// <summary>
        /// Always overwrite interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder InterfacesAlways()
        {
            _configuration.InterfaceGeneration = GenerationSettings.Always;
            return this;
        }

        /// <summary>
        /// Don't generate interfaces.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder InterfacesNone()
        {
            _configuration.InterfaceGeneration = GenerationSettings.None;
            return this;
        }

        /// <summary>
        /// Expect unified interface for all services.
        /// </summary>
        /// <returns></returns>
        public IGenerationBuilder ConstructorMethodStyle()
        {
            // A flag with no setter for false. Once set through this builder, it stays set.
            _configuration.UnifiedDependencies = true;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Service.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation service.</param>
        public IGenerationBuilder RuleWhenIsService(Func<Type, bool> predicate)
        {
            // Single slot: a second call replaces the earlier predicate instead of combining with
            // it. The same holds for RuleWhenIsResponse and RuleWhenIsClient.
            _configuration.ShouldIncludeType = predicate;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Response.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation response.</param>
        public IGenerationBuilder RuleWhenIsResponse(Func<Type, bool> predicate)
        {
            _configuration.ShouldExcludeType = predicate;
            return this;
        }

        /// <summary>
        /// Defines the generation mode.
        /// </summary>
        /// <param name="generationMode">Generation mode.</param>
        public IGenerationBuilder WithGenerationMode(GenerationOption generationMode)
        {
            // Replaces any mode set before.
            _configuration.GenerationMode = generationMode;
            return this;
        }

        /// <summary>
        /// Matchpoints with types as Client.
        /// </summary>
        /// <param name="predicate">Lambda expression used for evaluation client.</param>
        public IGenerationBuilder RuleWhenIsClient(Func<Type, bool> predicate)
        {
            _configuration.ShouldRenameType = predicate;
            return this;
        }

        /// <summary>
        /// Defines which constructor of a type is used.
        /// </summary>
        /// <param name="constructorResolver">Lambda expression selecting the constructor.</param>
        public IGenerationBuilder WithConstructorResolver(Func<Type, ConstructorInfo> constructorResolver)
        {
            // Replaces any earlier resolver. Null is stored as given.
            _configuration.ConstructorSelector = constructorResolver;
            return this;
        }
    }
}
