using System;
using System.Reflection;
using App.Extensions;
using EvteNia.Core.Options.Fluent;

namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring code generation settings.
/// </summary>
interface IGenerationBuilder
{
    /// <summary>
    /// Applies generation settings.
    /// </summary>
    /// <param name="settings">Generation settings to apply.</param>
    /// <returns>The same builder instance for chaining.</returns>
    IGenerationBuilder WithGenerationSettings(GenerationSettings settings);

    /// <summary>
    /// Sets union types strategy for generation.
    /// </summary>
    /// <returns>The same builder instance for chaining.</returns>
    IGenerationBuilder WithUnionTypes();

    /// <summary>
    /// Sets literal types generation.
    /// </summary>
    /// <returns>The same builder instance for chaining.</returns>
    IGenerationBuilder WithLiteralTypes();

    /// <summary>
    /// Sets alias types generation.
    /// </summary>
    /// <returns>The same builder instance for chaining.</returns>
    IGenerationBuilder WithAliasTypes();

    /// <summary>
    /// Sets dictionary types generation.
    /// </summary>
    /// <returns>The same builder instance for chaining.</returns>
    IGenerationBuilder WithDictionaryTypes();

    /// <summary>
    /// Registers dynamic templates for types that match the selector.
    /// </summary>
    /// <param name="targetTypeSelector">Predicate to determine if this selector applies to a type.</param>
    /// <returns>The same generation builder instance for chaining.</returns>
    IGenerationBuilder WithDynamicTemplates(Func<Type, bool> targetTypeSelector);

    /// <summary>
    /// Configures which classes are resolved for generation.
    /// </summary>
    /// <param name="filter">Predicate to determine if a class is resolved.</param>
    /// <returns>The same generation builder instance for chaining.</returns>
    IGenerationBuilder WithClassResolver(Func<Type, bool> filter);

    /// <summary>
    /// Applies a custom generation strategy.
    /// </summary>
    /// <param name="strategy">The generation strategy to apply.</param>
    /// <returns>The same generation builder instance for chaining.</returns>
    IGenerationBuilder WithGenerationStrategy(GenerationOption strategy);

    /// <summary>
    /// Configures which types have their properties resolved for generation.
    /// </summary>
    /// <param name="filter">Predicate to determine if a type's properties are resolved.</param>
    /// <returns>The same generation builder instance for chaining.</returns>
    IGenerationBuilder WithPropertyResolver(Func<Type, bool> filter);

    /// <summary>
    /// Configure class inclusion filters for conditional template generation.
    /// </summary>
    IGenerationBuilder WithClassFilter(Func<Type, ConstructorInfo> filters);
}
