/*
 * Turns an OpenApiDocument into an ApiSpecification by handing one document instance to three
 * stages in turn: the processor, the hydrator and the operation collector. The assembler then
 * builds the result from the collected operation list and the stored options. Because every stage
 * gets the same object, any change an earlier stage makes to the document is what later stages
 * see.
 */
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class DocumentGenerator : IDocumentGeneratorBase
{
    private readonly IDocumentProcessor _documentProcessor;
    private readonly GenerationOptions _options;
    private readonly IDocumentHydrator _documentHydrator;
    private readonly IOperationCollector _operationCollector;
    private readonly IDocumentAssembler _documentAssembler;

    public DocumentGenerator(
        IDocumentProcessor documentProcessor,
        GenerationOptions options,
        IDocumentHydrator documentHydrator,
        IOperationCollector operationCollector,
        IDocumentAssembler documentAssembler)
    {
        _documentProcessor = documentProcessor;
        _options = options;
        _documentHydrator = documentHydrator;
        _operationCollector = operationCollector;
        _documentAssembler = documentAssembler;
    }

    public ApiSpecification Generate(OpenApiDocument openApiDocument)
    {
        // Processing and hydration both run before collection, so the operations are read from the
        // document as those two steps leave it.
        _documentProcessor.Run(openApiDocument);
        _documentHydrator.Hydrate(openApiDocument);
        List<OperationItem> operations = _operationCollector.CollectOperations(openApiDocument);

        // The options reach only this final call; the earlier stages receive only the document.
        return _documentAssembler.Collect(_options, operations);
    }
}
