using EvteNia.TypeScript.React.Shared.Options.Fluent.Contexts;

namespace EvteNia.TypeScript.OpenApi.React.Options.Fluent;

/// <summary>
/// The React side of the fluent options: what a chain started through the shared React context
/// returns, so that it can go on configuring React options.
/// </summary>
public interface IReactFluentOptions : IReactContext<IReactFluentOptions>
{
}
