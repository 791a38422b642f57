/*
 * Joins the option contexts into one chain; its three AddDynamicTemplates overloads differ only by
 * callback builder type.
 */
using EvteNia.Core.Options.Fluent.Contexts;

namespace EvteNia.Core.Options.Fluent
{
    internal interface IOptions : INamingContext<IOptions>, IFileManagementContext<IOptions>, IDiagnosticsContext<IOptions>, FilterRulesAdapter<IOptions>, GenerationAdapter<IOptions>, DynamicTemplateAdapter<IOptions>
    {
    }
}
