namespace App.Codegen;

/// <summary>
/// Names the parameters of an operation. Callers use the class itself.
/// </summary>
internal interface IParameterNamer
{
}
