using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="TypeModelOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentI : BuilderBase<TypeModelOptions>, TypeModelOptions, ITypeKeyed<TypeModelOptions>, ITypeMatch<TypeModelOptions>, ITypeFilter<TypeModelOptions>, IPrefixSource<TypeModelOptions>, IOptionsScope<TypeModelOptions>, IConditionSource<TypeModelOptions>, IParameterSource<TypeModelOptions>
{
    /// <summary>
    /// Passed to the base builder; key, match, filter, prefix, scope, condition and parameter calls
    /// chained here write into it.
    /// </summary>
    public ServiceComponentI(ItemResolution options) : base(options) { }
}
