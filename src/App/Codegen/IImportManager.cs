namespace App.Codegen;

/// <summary>
/// Writes the imports of generated modules. The client generator takes it without calling a member.
/// </summary>
internal interface IImportManager
{
}
