using App.OpenApi.Models;
using Builders;

namespace App.OpenApi.Filters;

/// <summary>
/// Типизированный интерфейс для описания настроек навигации в парадигме fluent-интерфейса для <see cref="TypeDocOptions"/>.
/// </summary>
/// <param name="options">Объект, настраиваемый при помощи навигации.</param>
internal class ServiceComponentC :
    BuilderBase<TypeDocOptions>,
    TypeDocOptions,
    ITypeKeyed<TypeDocOptions>,
    ITypeMatch<TypeDocOptions>,
    ITypeFilter<TypeDocOptions>,
    IPrefixSource<TypeDocOptions>,
    ISuffixSource<TypeDocOptions>,
    IAttributeSource<TypeDocOptions>,
    ITemplateSource<TypeDocOptions>,
    IOptionsScope<TypeDocOptions>,
    IConditionSource<TypeDocOptions>,
    IParameterSource<TypeDocOptions>
{
    /// <summary>
    /// Passed to the base builder; prefix, suffix, attribute, template and filter calls chained
    /// here all write into this one settings object.
    /// </summary>
    public ServiceComponentC(ItemResolution options) : base(options) { }
}
