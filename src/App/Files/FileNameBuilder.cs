/*
 * Builds an output file path for a type. It asks one collaborator for a namespace string and
 * another for the type's name, then hands both to the extension provider together with the output
 * directory, and that provider forms the final path.
 */
using System.IO;
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class FileNameBuilder : IFileNameBuilder
    {
        private static readonly char Separator = Path.DirectorySeparatorChar;
        private static readonly string DoubleSeparator = Separator.ToString();

        private readonly ILogSink _namespaceProvider;
        private readonly App.Extensions.ITypeNameResolver _instanceNameProvider;
        private readonly IExtensionProvider _pathBuilder;

        public FileNameBuilder(ILogSink namespaceProvider, App.Extensions.ITypeNameResolver instanceNameProvider, IExtensionProvider pathBuilder)
        {
            _namespaceProvider = namespaceProvider;
            _instanceNameProvider = instanceNameProvider;
            _pathBuilder = pathBuilder;
        }

        public string BuildPath(string outputPath, System.Type schema)
        {
            var namespaceString = _namespaceProvider.ResolveTypeName(schema);
            var instanceName = _instanceNameProvider.BuildPath(schema);
            return Compose(outputPath, instanceName, namespaceString);
        }

        /// <summary>
        /// Callers that already know the name and namespace can call Compose directly and skip both
        /// lookups.
        /// </summary>
        public string Compose(string outputPath, string schemaName, string namespaceString)
        {
            return _pathBuilder.ResolveName(outputPath, schemaName, namespaceString);
        }
    }
}
