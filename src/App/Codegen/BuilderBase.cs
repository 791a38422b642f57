namespace App.Codegen;

/// <summary>
/// Checked entry points that add types and files to a TypeDefinition (DefinitionExtensions). The
/// module registers it; nothing resolves it.
/// </summary>
internal interface BuilderBase
{
}
