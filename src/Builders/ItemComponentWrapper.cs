using App.OpenApi.Models;

namespace Builders;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="EnumFileOptions{T0}"/>.
/// </summary>
/// <typeparam name="T0">Тип элемента перечисления.</typeparam>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ItemComponentWrapper<T0> :
    NestedBuilderBase<EnumFileOptions<T0>, T0>,
    EnumFileOptions<T0>,
    IEnumKeyed<EnumFileOptions<T0>, T0>,
    ITypeMatch<EnumFileOptions<T0>>,
    IEnumFilter<EnumFileOptions<T0>, T0>,
    IPrefixSource<EnumFileOptions<T0>>,
    IOptionsScope<EnumFileOptions<T0>>,
    IConditionSource<EnumFileOptions<T0>>,
    IParameterSource<EnumFileOptions<T0>>
{
    /// <summary>
    /// Passed to the nested base builder together with the enum element type T0, which keys and
    /// filters the chained calls.
    /// </summary>
    public ItemComponentWrapper(ItemResolution options) : base(options) { }
}
