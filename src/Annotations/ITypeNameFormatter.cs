/*
 * Renders a Type's name as a string, given a maximum nesting count.
 */
using System;

namespace Annotations
{
    internal interface ITypeNameFormatter
    {
        string RenderTypeName(Type type, int maxNesting);
    }
}
