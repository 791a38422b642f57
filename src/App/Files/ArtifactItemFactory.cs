/*
 * Builds one ArtifactItem per CodeItem by combining its path, file name and content type with
 * collaborators that name, place and suffix the generated output. CreateItem first clears the
 * shared project context and log groups. It then derives a request name through the CalcMethodName
 * overloads, resolves an output path from it, and finally copies whatever types the project
 * context holds into the item's dependencies. The two-argument overload prefixes the configured
 * output directory and delegates to the three-argument one.
 */
using Annotations;
using App.Extensions;
using System.IO;
using System.Linq;

namespace App.Files
{
    internal class ArtifactItemFactory : IItemFactory
    {
        private readonly IProjectContext _projectContext;
        /// <summary>
        /// Its OutputDirectory picks which request-name form is built, and its GenerationDefault
        /// stands in when a CodeItem has no content type.
        /// </summary>
        private readonly ContextRegistration _generatorInfo;
        private readonly IOutputResolver _outputResolver;
        private readonly ILogSink _logSink;
        private readonly INameProvider _nameProvider;
        private readonly IExtensionProvider _extensionProvider;

        public ArtifactItemFactory(IProjectContext projectContext,
                                ContextRegistration generatorInfo,
                                IOutputResolver outputResolver,
                                ILogSink logSink,
                                INameProvider nameProvider,
                                IExtensionProvider extensionProvider)
        {
            _projectContext = projectContext;
            _generatorInfo = generatorInfo;
            _outputResolver = outputResolver;
            _logSink = logSink;
            _nameProvider = nameProvider;
            _extensionProvider = extensionProvider;
        }


        public ArtifactItem CreateItem(CodeItem openApiOperations)
        {
            // Both are cleared before anything else runs, so the Types list copied into
            // Dependencies at the end holds only what was gathered after this point.
            _projectContext.Clear();
            _logSink.ClearGenericGroups();

            // A missing path becomes empty, which CalcMethodName turns into a name made of just
            // the file base.
            string urlPath = openApiOperations.GetPath() ?? string.Empty;
            string operationType = openApiOperations.GetFileName();

            // With an output directory set, the request name is that directory's full path followed
            // by a separator-led path; otherwise it is the bare relative path.
            string _httpRequestName = _generatorInfo.OutputDirectory != null ?
                CalcMethodName(urlPath, operationType) :
                CalcMethodName(urlPath, operationType, preFix: true);


            DefaultValue mediaType = openApiOperations.GetContentType() ?? _generatorInfo.GenerationDefault;
            string name = _nameProvider.WriteSourceFile(openApiOperations);
            OutputPath outputPath = _outputResolver.Resolve(mediaType, _httpRequestName, name);
            // Resolved with a null type, the same call CalcMethodName makes, so both places use
            // one suffix.
            string extension = _extensionProvider.ResolveName((System.Type)null!);
            // Unlike fileBase in CalcMethodName, the suffix is appended here even if operationType
            // already ends with it.
            string fileName = operationType + extension;

            return new ArtifactItem
            {
                Name = urlPath,
                Alias = fileName,
                Namespace = name,
                ClrType = null,
                Label = _httpRequestName,
                Kind = outputPath,
                Dependencies = _projectContext.Types.ToList()
            };
        }

        /// <summary>
        /// With OutputDirectory at C:\out, path /pets and file List, this yields C:\out\pets\List
        /// plus the suffix on a backslash platform.
        /// </summary>
        private string CalcMethodName(string urlPath, string operationType)
        {
            return _generatorInfo.OutputDirectory.FullName + CalcMethodName(urlPath, operationType, preFix: false);
        }

        /// <summary>
        /// preFix false forces a separator-led result ("\pets\List.g" for "/pets", "\List.g" for an
        /// empty path), while true leaves the path as given ("\pets\List.g", or just "List.g" when
        /// empty).
        /// </summary>
        private string CalcMethodName(string p1, string p2, bool preFix = true)
        {
            // Forward slashes become the platform separator, so URL segments act as directory
            // levels.
            string before = p1.Replace(@"/", $@"{Path.DirectorySeparatorChar}");
            var suffixToFileName = _extensionProvider.ResolveName((System.Type)null!);
            // The suffix is added only when missing, so passing "List.g" or "List" gives the same
            // base.
            string fileBase = p2.EndsWith(suffixToFileName) ? p2 : p2 + suffixToFileName;
            if (!preFix)
            {
                if (string.IsNullOrEmpty(before))
                {
                    return $@"{Path.DirectorySeparatorChar}{fileBase}";
                }
                // A leading separator is added only when absent, so "/pets" and "pets" both become
                // "\pets\".
                string leading = before.StartsWith($@"{Path.DirectorySeparatorChar}") ? "" : $@"{Path.DirectorySeparatorChar}";
                if (!before.EndsWith($@"{Path.DirectorySeparatorChar}"))
                {
                    before += Path.DirectorySeparatorChar;
                }
                return leading + before + fileBase;
            }
            else
            {
                if (string.IsNullOrEmpty(before))
                {
                    return fileBase;
                }
                if (!before.EndsWith($@"{Path.DirectorySeparatorChar}"))
                {
                    before += Path.DirectorySeparatorChar;
                }
                return before + fileBase;
            }

        }
    }
}
