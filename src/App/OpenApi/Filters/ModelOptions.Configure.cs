using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="StringModelOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentH : ConfigurableBase<StringModelOptions>, StringModelOptions, IStringKeyed<StringModelOptions>, IStringMatch<StringModelOptions>, IConditionSource<StringModelOptions>, IParameterSource<StringModelOptions>, IBodySource<StringModelOptions>, IPrefixSource<StringModelOptions>, IInheritanceSource<StringModelOptions>, IOptionsScope<StringModelOptions>
{
    /// <summary>
    /// Unlike its siblings this derives from ConfigurableBase; chained inheritance and prefix calls
    /// write into the same settings object.
    /// </summary>
    public ServiceComponentH(ItemResolution options) : base(options) { }
}
