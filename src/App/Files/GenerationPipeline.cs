/*
 * Runs one generation pass from start to end. When the input is a file, the assembly list in the
 * shared ContextRegistration is replaced by the single assembly loaded from that file's bytes.
 * Type descriptors are then collected. In Generate mode, any referenced type that was not resolved
 * aborts the run with an exception before anything is written. Otherwise all descriptors go to the
 * command handler for writing, and the elapsed time is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class GenerationPipeline : ExecuteHandler
    {
        private readonly IExecutionTimer _stopwatch;
        private readonly App.Extensions.ILogger _logger;
        private readonly IFileSystem _fileReader;
        private readonly ContextRegistration _openApiService;
        private readonly ITypeDescriptorProvider2 _reactWriter;
        private readonly IInterfaceSource _exceptionService;
        private readonly IMissingTypeChecker _interfaceExtension;
        private readonly AssemblyLoader _serializerService;
        private readonly ICommandHandler _writeFileService;

        public GenerationPipeline(IExecutionTimer stopwatch, App.Extensions.ILogger logger, IFileSystem fileReader, AssemblyLoader serializerService, IInterfaceSource exceptionService, ContextRegistration openApiService, IMissingTypeChecker interfaceExtension, ITypeDescriptorProvider2 reactWriter, ICommandHandler writeFileService)
        {
            _fileReader = fileReader;
            _openApiService = openApiService;
            _stopwatch = stopwatch;
            _logger = logger;
            _reactWriter = reactWriter;
            _exceptionService = exceptionService;
            _interfaceExtension = interfaceExtension;
            _serializerService = serializerService;
            _writeFileService = writeFileService;
        }

        public void Execute()
        {
            _logger.LogInfo("Starting generation.");
            _stopwatch.Start();

            if (_openApiService.GetInputSource() == InputSource.File)
            {
                var bytes = _fileReader.ReadFileBytes(_openApiService.SourceDirectory);
                _openApiService.GetAssemblies().Clear();
                _openApiService.GetAssemblies().Add(_serializerService.LoadWithFallback(bytes));
            }

            // ToList fixes the collected descriptors, so the missing-type check and the writer see
            // the same items.
            var schemas = _reactWriter.CollectTypeDescriptors().ToList();
            if (_openApiService.InterfaceGeneration == GenerationSettings.Generate)
            {
                HandleMissingTypes(schemas, _exceptionService.ResolvedTypes);
            }

            _writeFileService.WriteEntities(schemas);

            // The elapsed time is logged as debug output, so it appears only when Verbose is set.
            _logger.LogInfo(string.Format("Execution time: {0} milliseconds.", _stopwatch.ElapsedMilliseconds), true);
            _logger.LogInfo("Executed successfully.");
        }

        private void HandleMissingTypes(IEnumerable<ArtifactItem> schemas, IEnumerable<Type> exceptionTypes)
        {
            // The result maps each affected type to the types it needs but lacks. An empty result
            // lets generation continue.
            var missingTypes = _interfaceExtension.CreateDifferences(schemas, exceptionTypes);

            if (missingTypes.Any())
            {
                var message = new System.Text.StringBuilder();
                message.AppendLine("Validation failed due to missing types.");
                // Totals count missing entries across all affected types. For example, two
                // affected types missing three and one types give 4 missing and 2 affected.
                message.AppendLine("Total missing types: " + missingTypes.SelectMany(x => x.Value).Count().ToString());
                message.AppendLine("Total affected types: " + missingTypes.Count().ToString());
                message.AppendLine("Types affected: " + string.Join(",", missingTypes.Select(x => x.Key.FullName)) + ".");
                message.AppendLine();

                foreach (var item in missingTypes)
                {
                    message.AppendLine("Affected type: " + item.Key.FullName);
                    message.AppendLine("Missing types: " + string.Join(",", item.Value.Select(x => x.FullName)) + ".");
                    message.AppendLine();
                }

                message.AppendLine("Generation aborted.");
                // Throwing here ends Execute before WriteEntities, so a failed check writes
                // nothing in this pass.
                throw new InvalidOperationException(message.ToString());
            }
        }
    }
}
