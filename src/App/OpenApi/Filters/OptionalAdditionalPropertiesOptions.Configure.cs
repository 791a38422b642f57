using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="TypeClassOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentG : BuilderBase<TypeClassOptions>, TypeClassOptions, ITypeKeyed<TypeClassOptions>, ITypeMatch<TypeClassOptions>, ITypeFilter<TypeClassOptions>, IOptionsScope<TypeClassOptions>, IConditionSource<TypeClassOptions>, IParameterSource<TypeClassOptions>
{
    /// <summary>
    /// Passed to the base builder; only key, match, filter, scope, condition and parameter calls
    /// can be chained here.
    /// </summary>
    public ServiceComponentG(ItemResolution options) : base(options) { }
}
