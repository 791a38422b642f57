/*
 * Lets fluent options take an action that configures React settings, returning the options type
 * for further chaining.
 */
using System;
using EvteNia.TypeScript.React.Shared.Options.Fluent;


namespace EvteNia.TypeScript.React.Shared.Options.Fluent.Contexts;

/// <summary>Framework-specific options context for React pipelines.</summary>
public interface IReactContext<out TOptions>
{
    TOptions WithReactOptions(Action<IReactOptionsBuilder> configure);
}
