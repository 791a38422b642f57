/*
 * Turns a Type into one declaration string through a single method.
 */
using System;

namespace Annotations
{
    internal interface ITypeDeclarationWriter
    {
        string WriteDeclaration(Type type);
    }
}
