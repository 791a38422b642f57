/*
 * Generates one string for the type it is given.
 */
using System;

namespace App.Extensions
{
    internal interface ITypeDocumenter
    {
        string Generate(Type type);
    }
}
