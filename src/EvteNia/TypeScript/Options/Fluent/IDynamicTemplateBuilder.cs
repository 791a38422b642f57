/*
 * Internal builder contract that pairs type predicates with template configuration delegates.
 */
namespace EvteNia.TypeScript.Options.Fluent
{
    internal interface IDynamicTemplateBuilder
    {
        /// <summary>
        /// Returns the builder so further registrations can be chained.
        /// </summary>
        IDynamicTemplateBuilder AddTemplate(System.Func<System.Type, bool> predicate, System.Action<d.lt> configure);
    }
}
