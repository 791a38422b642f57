using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="EnumBuilder"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentA :
    BuilderBase<EnumBuilder>,
    EnumBuilder,
    IConditionSource<EnumBuilder>,
    BuilderHost<EnumBuilder>
{
    /// <summary>
    /// The settings object is passed to the base builder, so every chained call on this component
    /// writes into it.
    /// </summary>
    public ServiceComponentA(ItemResolution options) : base(options) { }

    /// <summary>The values of the enum are written as their names (string values).</summary>
    public EnumBuilder Reset()
    {
        Options.SetIsRowVersion(true);
        return this;
    }
}
