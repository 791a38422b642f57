using System;
using System.Reflection;

namespace EvteNia.TypeScript.Options.Fluent
{
    /// <summary>
    /// Provides options that are often widely reusable for different providers, such as controlling how TypeScript
    /// types are generated etc.
    /// </summary>
    internal interface IGenerationBuilder
    {
        /// <summary>
        /// Register an additional type converter. The type converter will be shuffled into the array of converters
        /// at the position determined by the order number. Higher order number means higher priority.
        /// </summary>
        /// <param name="converter">The converter to use.</param>
        IGenerationBuilder AddConverter(d.lk converter);

        /// <summary>
        /// Adds options for deriving favorable names from the C# source compilation.
        /// </summary>
        IGenerationBuilder WithSourceNaming();

        /// <summary>
        /// Adds options for configuring filenames, type names and root/base path.
        /// </summary>
        IGenerationBuilder WithNaming();

        /// <summary>
        /// Adds options for controlling file generation and cleanup rules.
        /// </summary>
        IGenerationBuilder WithFileManagement();

        /// <summary>
        /// Adds options for controlling source based filter rules.
        /// </summary>
        IGenerationBuilder WithFilterRules();

        /// <summary>
        /// Add additional generation wide rules for matching types.
        /// </summary>
        /// <param name="rule">The rule to match on.</param>
        /// <returns>The builder decorated with the new options.</returns>
        IGenerationBuilder MatchTypes(Func<Type, bool> rule);

        /// <summary>
        /// Add additional generation wide rules for ignoring types.
        /// </summary>
        /// <param name="rule">The rule to match on.</param>
        /// <returns>The builder decorated with the new options.</returns>
        IGenerationBuilder IgnoreTypes(Func<Type, bool> rule);

        /// <summary>
        /// Register an additional model processor. The model preprocessor will be shuffled into the array of processors
        /// at the position determined by the order number. Higher order number means higher priority.
        /// </summary>
        /// <param name="modelProcessor">The model processor to use.</param>
        IGenerationBuilder AddModelProcessor(d.lm modelProcessor);

        /// <summary>
        /// Adds the ability to map a model type to another model type prior to analysis, such as mapping
        /// an interface to a concrete class. The intent is to facilitate client-only specific customization of the
        /// generated class.
        /// </summary>
        /// <param name="func">A delegate that specifies a type that should be generated.</param>
        IGenerationBuilder MapTypes(Func<Type, Type> func);

        /// <summary>
        /// Select which constructor to use for a given type. By default the one with the most parameters will be
        /// selected.
        /// </summary>
        /// <param name="selector">A delegate that returns the constructor that should be used.</param>
        IGenerationBuilder SelectConstructor(Func<Type, ConstructorInfo> selector);
    }
}
