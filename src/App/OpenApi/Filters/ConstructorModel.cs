using System.Collections.Generic;

namespace App.OpenApi.Filters;

/// <summary>
/// Writes a constructor from its model (TypeScriptConstructorWriter).
/// </summary>
internal interface IConstructorWriter
{
}

/// <summary>
/// A constructor to write: its depth, arguments, super call or body, and field assignments.
/// </summary>
internal class ConstructorModel
{
    public int Offset { get; set; }

    public List<ConstructorArgument> Arguments { get; set; } = new List<ConstructorArgument>();

    /// <summary>Null when the type has no base constructor to call.</summary>
    public ConstructorInheritance? Inheritance { get; set; }

    public string? Body { get; set; }

    public List<SourceFragment>? Fields { get; set; }
}

internal class ConstructorArgument
{
    public string[]? Modifiers { get; set; }

    public string? Access { get; set; }

    public string Name { get; set; } = "";

    public bool Optional { get; set; }

    public string Type { get; set; } = "";
}

/// <summary>The arguments passed on to the base constructor.</summary>
internal class ConstructorInheritance
{
    public List<SourceFragment> ConstructorArguments { get; set; } = new List<SourceFragment>();
}

/// <summary>One piece of source text, such as a super argument or a field assignment.</summary>
internal class SourceFragment
{
    public string Source { get; set; } = "";
}
