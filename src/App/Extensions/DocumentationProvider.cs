using System;

namespace App.Extensions
{
    /// <summary>
    /// Gives the constructor lines that assign the parameters to their properties.
    /// </summary>
    internal interface DocumentationProvider
    {
        string GenerateAssignments(Type? type);
    }
}
