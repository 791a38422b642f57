/*
 * Holds one generated artifact: its name, namespace, alias, CLR type, output kind, label and the
 * types it depends on, all as settable properties.
 */
using System.Collections.Generic;
using Annotations;

namespace App.Extensions
{
    internal class ArtifactItem
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Alias { get; set; }
        public System.Type ClrType { get; set; }
        public OutputPath Kind { get; set; }
        public string Label { get; set; }
        public IEnumerable<System.Type> Dependencies { get; set; }
    }
}
