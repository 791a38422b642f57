using EvteNia.Http.Shared.Options.Fluent;


namespace EvteNia.Http.Shared.Options.Fluent.Capabilities;

/// <summary>
/// Capability for configuring camelCase property aliasing in HTTP serialization.
/// </summary>
internal interface ISupportsCamelCaseAliases<TBuilder>
    where TBuilder : ISupportsCamelCaseAliases<TBuilder>
{
    /// <summary>
    /// Apply camelCase aliases to properties with different casing.
    /// Useful for converting PascalCase .NET models to camelCase JSON APIs.
    /// </summary>
    TBuilder WithCamelCaseAliases();
}
