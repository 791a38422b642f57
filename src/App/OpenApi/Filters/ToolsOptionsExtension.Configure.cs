using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="StringDocOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentB :
    BuilderBase<StringDocOptions>,
    StringDocOptions,
    IStringKeyed<StringDocOptions>,
    IStringMatch<StringDocOptions>,
    IConditionSource<StringDocOptions>,
    IParameterSource<StringDocOptions>,
    IBodySource<StringDocOptions>,
    IPrefixSource<StringDocOptions>,
    ISuffixSource<StringDocOptions>,
    ITemplateSource<StringDocOptions>,
    IOptionsScope<StringDocOptions>
{
    /// <summary>
    /// Passed to the base builder; each chained call (key, match, prefix, suffix, template) writes
    /// into the same settings object.
    /// </summary>
    public ServiceComponentB(ItemResolution options) : base(options) { }
}
