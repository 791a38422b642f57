using System;

namespace App.Extensions
{
    /// <summary>
    /// Gives the declaration text of a type that its resolution describes.
    /// </summary>
    internal interface ITypeDocumentBuilder
    {
        string BuildTypeDocument(Type type);
    }
}
