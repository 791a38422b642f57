/*
 * A record carrying the type name, file name and path given to naming transformers, with init-only
 * properties. Deconstruct unpacks all three, as in var (type, file, path) = context.
 */
using EvteNia.Core.Options.Fluent;

namespace App.PropertyTracking
{
    /// <summary>
    /// Context with naming parameters.
    /// </summary>
    internal record NamingContext : INamingContext
    {
        public NamingContext(string typeName, string fileName, string path)
        {
            TypeName = typeName;
            FileName = fileName;
            Path = path;
        }

        public string TypeName { get; init; }

        public string FileName { get; init; }

        public string Path { get; init; }

        public void Deconstruct(out string typeName, out string fileName, out string path)
        {
            typeName = TypeName;
            fileName = FileName;
            path = Path;
        }
    }
}
