/*
 * Lets an options chain run a callback on a filter rules builder, then continue.
 */
using System;
using EvteNia.Core.Options.Fluent;

namespace EvteNia.Core.Options.Fluent.Contexts
{
    internal interface FilterRulesAdapter<out TOptions>
    {
        TOptions AddDynamicTemplates(Action<IFilterRulesBuilder> configure);
    }
}
