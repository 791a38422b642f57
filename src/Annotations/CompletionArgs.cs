/*
 * Holds a sequence of generated files and a caller-supplied size, both fixed at construction and
 * handed back as is by the getters.
 */
using System.Collections.Generic;

namespace Annotations
{
    internal class CompletionArgs
    {
        private readonly IEnumerable<GeneratedFile> items;
        private readonly long totalSize;

        public IEnumerable<GeneratedFile> GetItems() => items;

        public long GetTotalSize() => totalSize;

        internal CompletionArgs(IEnumerable<GeneratedFile> files, long size)
        {
            // Keeps the reference without copying, so later changes to the caller's collection
            // show through GetItems.
            items = files;
            totalSize = size;
        }
    }
}
