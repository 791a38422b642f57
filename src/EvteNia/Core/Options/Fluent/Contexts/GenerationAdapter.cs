/*
 * Lets an options chain run a callback on a generation builder, then continue.
 */
using System;
using EvteNia.Core.Options.Fluent;

namespace EvteNia.Core.Options.Fluent.Contexts
{
    internal interface GenerationAdapter<out TOptions>
    {
        TOptions AddDynamicTemplates(Action<IGenerationBuilder> configure);
    }
}
