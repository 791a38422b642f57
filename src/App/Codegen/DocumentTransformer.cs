/*
 * Applies a fixed series of ten injected steps to one OpenApiDocument, in the order the
 * constructor takes them. The first step is a reset that takes no argument. Each of the other nine
 * receives the same document instance. None of the calls returns a value that is used here. So a
 * step can affect later ones only through changes to the shared document or through state kept
 * inside the components.
 */
using System;
using App.Bootstrap;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class DocumentTransformer : IDocumentProcessor
{
    private readonly IInitializationStep _initializationStep;
    private readonly ISchemaResolver _schemaResolver;
    private readonly IPathNormalizer _pathNormalizer;
    private readonly IServerFilter _serverFilter;
    private readonly IParameterFixer _parameterFixer;
    private readonly IResponseCleaner _responseCleaner;
    private readonly ITagSorter _tagSorter;
    private readonly IComponentPruner _componentPruner;
    private readonly ISecurityMerger _securityMerger;
    private readonly IExtensionRemover _extensionRemover;

    public DocumentTransformer(
        IInitializationStep initializationStep,
        ISchemaResolver schemaResolver,
        IPathNormalizer pathNormalizer,
        IServerFilter serverFilter,
        IParameterFixer parameterFixer,
        IResponseCleaner responseCleaner,
        ITagSorter tagSorter,
        IComponentPruner componentPruner,
        ISecurityMerger securityMerger,
        IExtensionRemover extensionRemover)
    {
        _initializationStep = initializationStep;
        _schemaResolver = schemaResolver;
        _pathNormalizer = pathNormalizer;
        _serverFilter = serverFilter;
        _parameterFixer = parameterFixer;
        _responseCleaner = responseCleaner;
        _tagSorter = tagSorter;
        _componentPruner = componentPruner;
        _securityMerger = securityMerger;
        _extensionRemover = extensionRemover;
    }

    public void Run(OpenApiDocument document)
    {
        // The null check comes before every step, including the reset, so no component is touched
        // for a missing document.
        if (document == null)
            throw new ArgumentNullException(nameof(document));

        // The reset runs first on every call and gets no document. Anything it clears is therefore
        // cleared before the schema step, even when Run is called again on the same instance.
        _initializationStep.Reset();
        _schemaResolver.Process(document);
        _pathNormalizer.Walk(document);
        _serverFilter.Process(document);
        _parameterFixer.Process(document);
        _responseCleaner.Visit(document);
        _tagSorter.PostProcess(document);
        _componentPruner.Optimize(document);
        _securityMerger.Clean(document);
        // This call closes the series, so no step here runs after it.
        _extensionRemover.ExtractFromDocument(document);
    }
}
