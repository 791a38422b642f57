using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.TypeScript.Http.Shared.Options.Fluent;

/// <summary>
/// Fluent builder for configuring TypeScript Http HTTP client generation options.
/// Extends the base IHttpOptionsBuilder with TypeScript-specific capabilities.
/// </summary>
public interface ITypeScriptHttpOptionsBuilder<out TSelf>
    : IHttpOptionsBuilder<TSelf>
    where TSelf : ITypeScriptHttpOptionsBuilder<TSelf>
{
    /// <summary>
    /// Returns TSelf so it chains together with the base HTTP builder methods.
    /// </summary>
    TSelf WithResponseDateTransformation();
}
