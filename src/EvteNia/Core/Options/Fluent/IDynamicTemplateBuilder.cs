using System;
using App.Extensions;

namespace EvteNia.Core.Options.Fluent;

/// <summary>
/// Fluent builder for configuring dynamic templates per model type.
/// </summary>
interface IDynamicTemplateBuilder
{
    /// <summary>
    /// Registers a dynamic template configuration for models that match the predicate.
    /// Dynamic templates generate multiple output files per model - perfect for services pattern.
    /// </summary>
    /// <param name="targetTypeSelector">Predicate to determine if this configuration applies.</param>
    /// <param name="configure">Action that configures the template for matching models.</param>
    /// <returns>The same IDynamicTemplateBuilder for method chaining.</returns>
    IDynamicTemplateBuilder WithDynamicServices(
        Func<Type, bool> targetTypeSelector,
        Action<GeneratedTemplate> configure);
}
