/*
 * Wraps the build objects behind the two React generation entry points. ReactGeneratorAdapter
 * exposes a BuildResult through IOpenApiReactGenerator and runs it when Execute is called.
 * SourceTextGenerator runs a BuildSession to collect its generated files and joins them into one
 * text, with each file under a header that names its path.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Annotations;
using App.Extensions;
using EvteNia.TypeScript.OpenApi.React;

namespace App.Files
{
    internal class ReactGeneratorAdapter : IOpenApiReactGenerator
    {
        [NotNull]
        private readonly BuildResult _buildResult;
        
        public ReactGeneratorAdapter(BuildResult buildResult)
        {
            _buildResult = buildResult;
        }
        
        public void Execute() => _buildResult.Execute();
    }

    [PublicAPI]
    internal class SourceTextGenerator : BuildSession
    {
        private readonly BuildSession _buildSession;

        public SourceTextGenerator(BuildSession buildSession)
        {
            _buildSession = buildSession;
        }
        
        public string BuildText()
        {
            _buildSession.ExecuteWithResult(out var generatedFiles);
            var stringBuilder = new StringBuilder();
            
            // Each file adds three parts: a "// File: folder/name" header line, its content, and
            // then a blank line that separates it from the next file.
            foreach (var generatedFile in generatedFiles.GetItems())
            {
                stringBuilder.AppendLine($"// File: {generatedFile.GetFolder()}/{generatedFile.GetFileName()}");
                stringBuilder.AppendLine(generatedFile.GetContent());

                stringBuilder.AppendLine();
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Runs the synchronous BuildText on a thread-pool thread; no other work is asynchronous.
        /// </summary>
        public async Task<string> BuildTextAsync() => await Task.Run(() => BuildText());

        /// <summary>
        /// Hands the inner session's files straight through and builds no text.
        /// </summary>
        public void ExecuteWithResult(out CompletionArgs files)
        {
            _buildSession.ExecuteWithResult(out var files_);
            files = files_;
        }
    }
}
