/*
 * Lets an options chain configure dynamic templates through a callback, returning the chain.
 */
using System;
using EvteNia.Core.Options.Fluent;

namespace EvteNia.Core.Options.Fluent.Contexts
{
    internal interface DynamicTemplateAdapter<out TOptions>
    {
        TOptions AddDynamicTemplates(Action<IDynamicTemplateBuilder> configure);
    }
}
