#nullable enable
using System.Collections.Generic;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Bootstrap
{
    /// <summary>
    /// Turns a parsed document into the specification: its schemas and operations.
    /// </summary>
    internal interface IDocumentGeneratorBase
    {
        ApiSpecification Generate(OpenApiDocument openApiDocument);
    }

    /// <summary>
    /// Runs the clean-up steps over a document, changing it in place.
    /// </summary>
    internal interface IDocumentProcessor
    {
        void Run(OpenApiDocument document);
    }

    /// <summary>
    /// Builds the specification from the registered types and the collected operations.
    /// </summary>
    internal interface IDocumentAssembler
    {
        ApiSpecification Collect(GenerationOptions registry, List<OperationItem> operations);
    }

    internal interface ISchemaResolver
    {
        void Process(OpenApiDocument document);
    }

    internal interface IPathNormalizer
    {
        void Walk(OpenApiDocument document);
    }

    internal interface IServerFilter
    {
        void Process(OpenApiDocument document);
    }

    internal interface IParameterFixer
    {
        void Process(OpenApiDocument document);
    }

    internal interface IResponseCleaner
    {
        void Visit(OpenApiDocument doc);
    }

    internal interface IPrimitiveTypeExtractor
    {
        void Emit(string key, OpenApiSchema schema);
    }

    internal interface IObjectTypeExtractor
    {
        void Process(string name, OpenApiSchema schema);
    }

    internal interface IComposedTypeExtractor
    {
        void RegisterReference(string nodeName, OpenApiSchema item);
    }

    /// <summary>
    /// One object-extraction rule: the highest MaxDepth is offered a schema first.
    /// </summary>
    internal interface ISchemaTypeMapper
    {
        int MaxDepth { get; }

        bool ShouldEmitSchema(string schemaName, OpenApiSchema schema);

        void GenerateSchema(string schemaName, OpenApiSchema schema);
    }

    /// <summary>
    /// One classification rule: the rules with the highest Priority are asked first.
    /// </summary>
    internal abstract class SchemaRuleBase
    {
        public abstract int Priority { get; }

        public abstract bool Matches(OpenApiSchema schema);

        public abstract SchemaKind GetKind(OpenApiSchema schema);
    }

    /// <summary>
    /// Names and references for schemas, implemented by SchemaNameResolver.
    /// </summary>
    internal interface SchemaHelper
    {
        string MapToJsonType(string type, string? format = null);

        string BuildReference(ReferenceType? type, string? reference);

        string ToSafeIdentifier(string name);

        string ToPascalCase(string name);
    }

    internal enum ErrorMode
    {
        None,
        Default,
        Custom,
        ThrowAll,
    }

    internal enum ErrorBehavior
    {
        Throw,
        ReturnNull,
        ReturnError,
    }

    /// <summary>
    /// One step of SchemaHandlerPipeline: the handlers with the highest Priority run first, each
    /// on the contexts it can apply to.
    /// </summary>
    internal interface ISchemaHandler
    {
        int Priority { get; }

        bool CanApply(SchemaContext context);

        void Apply(SchemaContext context);
    }
}
