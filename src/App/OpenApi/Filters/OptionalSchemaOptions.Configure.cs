using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="TypeFileOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentE : BuilderBase<TypeFileOptions>, TypeFileOptions, ITypeKeyed<TypeFileOptions>, ITypeMatch<TypeFileOptions>, ITypeFilter<TypeFileOptions>, ISuffixSource<TypeFileOptions>, IOptionsScope<TypeFileOptions>, IConditionSource<TypeFileOptions>, IParameterSource<TypeFileOptions>
{
    /// <summary>
    /// Passed to the base builder; only key, match, filter, suffix, scope, condition and parameter
    /// calls can be chained here.
    /// </summary>
    public ServiceComponentE(ItemResolution options) : base(options) { }
}
