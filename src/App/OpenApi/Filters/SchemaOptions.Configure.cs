using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="StringFileOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentD :
    BuilderBase<StringFileOptions>,
    StringFileOptions,
    IStringKeyed<StringFileOptions>,
    IStringMatch<StringFileOptions>,
    IConditionSource<StringFileOptions>,
    IParameterSource<StringFileOptions>,
    IBodySource<StringFileOptions>,
    ISuffixSource<StringFileOptions>
{
    /// <summary>
    /// Passed to the base builder; this variant offers suffix but no prefix, so chained calls only
    /// reach the listed setters.
    /// </summary>
    public ServiceComponentD(ItemResolution options) : base(options) { }
}
