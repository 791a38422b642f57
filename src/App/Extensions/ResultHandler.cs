/*
 * Holds a settable tick count and a settable list of generated files.
 */
using System.Collections.Generic;
using Annotations;

namespace App.Extensions
{
    internal interface ResultHandler
    {
        long Ticks { get; set; }

        List<GeneratedFile> Entries { get; set; }
    }
}
