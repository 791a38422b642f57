using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="Endpoint"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentF :
    BuilderBase<Endpoint>,
    Endpoint,
    IStringKeyed<Endpoint>,
    IStringMatch<Endpoint>,
    IConditionSource<Endpoint>,
    IParameterSource<Endpoint>,
    IBodySource<Endpoint>,
    IOptionsScope<Endpoint>
{
    /// <summary>
    /// Passed to the base builder; key, match, condition, parameter, body and scope calls chained
    /// here write into it.
    /// </summary>
    public ServiceComponentF(ItemResolution options) : base(options) { }
}
