using App.OpenApi.Models;

namespace Builders;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="IEnumKeyed{T0, T1}"/>.
/// </summary>
/// <typeparam name="T0">Тип навигатора.</typeparam>
/// <typeparam name="T1">Тип элемента перечисления.</typeparam>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class BaseComponent<T0, T1> : NestedBuilderBase<T0, T1>
    where T0 : class, IEnumKeyed<T0, T1>
{
    /// <summary>
    /// Protected, so only derived components can be created; T0 must be a class keyed by element
    /// type T1.
    /// </summary>
    protected BaseComponent(ItemResolution options) : base(options) { }
}
