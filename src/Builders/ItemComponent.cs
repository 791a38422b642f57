using App.OpenApi.Models;

namespace Builders;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="EnumItemOptions{T0}"/>.
/// </summary>
/// <typeparam name="T0">Тип элемента перечисления.</typeparam>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ItemComponent<T0> :
    BaseComponent<EnumItemOptions<T0>, T0>,
    EnumItemOptions<T0>,
    IEnumKeyed<EnumItemOptions<T0>, T0>,
    ITypeMatch<EnumItemOptions<T0>>,
    IEnumFilter<EnumItemOptions<T0>, T0>,
    IOptionsScope<EnumItemOptions<T0>>,
    IConditionSource<EnumItemOptions<T0>>,
    IParameterSource<EnumItemOptions<T0>>
{
    /// <summary>
    /// Passed to BaseComponent, which requires the options type to be keyed by the enum element
    /// type T0.
    /// </summary>
    public ItemComponent(ItemResolution options) : base(options) { }
}
