/*
 * Combines an output path and a type into one path string.
 */
using System;

namespace App.Extensions
{
    internal interface IFileNameBuilder
    {
        string BuildPath(string outputPath, Type schema);
    }
}
