/*
 * Takes a directory and a sequence of strings, and returns another string sequence.
 */
using System.Collections.Generic;

namespace Annotations
{
    internal interface IFileCleaner
    {
        IEnumerable<string> CleanFolder(string directory, IEnumerable<string> original);
    }
}
