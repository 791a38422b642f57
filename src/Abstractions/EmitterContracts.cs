using System;
using System.Collections.Generic;
using App.Bootstrap;
using App.Codegen;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace Abstractions
{
    /// <summary>
    /// Emits one interface per visible object schema (ModelEmitter).
    /// </summary>
    internal interface IModelEmitter
    {
        void GenerateSchemas(Definition definition, List<SchemaDefinition> extractedTypes);
    }

    /// <summary>
    /// Emits one enum per enum schema (SchemaEnumEmitter).
    /// </summary>
    internal interface IEnumEmitter
    {
        void EmitEnums(Definition definition, List<SchemaDefinition> extractedTypes, AngularOptions angularOptions = null);
    }

    /// <summary>
    /// Collects the alias schemas into one file and returns it, or null when there are none
    /// (TypeCollector).
    /// </summary>
    internal interface IComponentExtractor
    {
        TypeDescriptor ExtractRootType(Definition definition, List<SchemaDefinition> extractedTypes);
    }

    /// <summary>
    /// Writes the unions, intersections and helper types into one file (TypeDefinitionWriter).
    /// </summary>
    internal interface ITypeDefinitionWriter
    {
        TypeDescriptor EmitDefinition(Definition definition, List<SchemaDefinition> extractedTypes, AngularOptions angularOptions = null, TypeDescriptor aliasTypesFile = null);
    }

    /// <summary>
    /// Receives the shared dictionary types of the operation registry (DictionaryTypesWriter).
    /// </summary>
    internal interface ITypeWriter
    {
        void WriteDictionaryTypes(IReadOnlyDictionary<string, (string FileName, TypeDescriptor FileEntity)> dictionaryTypes);
    }

    /// <summary>
    /// Runs last: attaches the shared descriptors to every emitted endpoint and writes its
    /// properties (GenerationRunner).
    /// </summary>
    internal interface IGenerationRunner
    {
        void Run();
    }

    /// <summary>
    /// Emits the base type of a schema group (ClientWriter).
    /// </summary>
    internal interface IClientWriter
    {
        void EmitSchema(Definition definition, SchemaDefinition schema, OperationGrouper.OperationGroup group, AngularOptions options);
    }

    /// <summary>
    /// Second pass over the schema groups: entries extend their base (FileWriter).
    /// </summary>
    internal interface IFileWriter
    {
        void EmitComponents(Definition definition);
    }

    /// <summary>
    /// Adds named types and files to the document (App.Codegen.SchemaTypeRegistrar).
    /// </summary>
    internal interface IFileGenerator
    {
        void AddNamedType(Definition definition, string typeName, AngularOptions options, Action<Endpoint> builder, out IImplementation implementation);

        void AddFile(Definition definition, string fileName, string outputPath, AngularOptions options, Action<ExtractedItem> builder, out TypeDescriptor fileDeclaration);
    }

    /// <summary>
    /// The TypeScript text of declarations, feature (file) names and helper types
    /// (OpenApiReact.TypeScriptDeclarationWriter).
    /// </summary>
    internal interface IEmitOptionsProvider
    {
        string WriteUnionDeclaration(string typeName, List<string> memberExpressions);

        string WriteAliasDeclaration(string typeName, string baseType);

        string AppendNullable(string typeExpression, bool isNullable, bool isOptional = false);

        string BuildInlineUnion(List<string> memberPlaceholders);

        string GetUnionTypesFeatureName();

        string GetAliasTypesFeatureName();

        string GetDictionaryTypesFeatureName();

        IEnumerable<string> GetHelperTypeDeclarations(HelperTypeKind kind);

        string GetNullTypeName();

        string FormatComment(string text);

        bool MatchesTypeMapping(string typeName, Type clrType, string openApiType, string format);

        bool IsMultiLineDeclaration(string declaration, IReadOnlyCollection<string> members);

        bool SupportsHelperTypes { get; }
    }

    /// <summary>
    /// Helper types that the union and intersection output may need.
    /// </summary>
    internal enum HelperTypeKind
    {
        Dictionary,
        Intersection,
        Recursive,
        DeepPartial,
        RecursiveUnion,
        Xor,
        OneOf
    }

    /// <summary>
    /// Writes the composed types of the extracted entries (ResponseEmitter).
    /// </summary>
    internal interface ITypeEmitter
    {
        void BindOutput(Definition target);

        bool WriteReferenced(IEmitArgs args, IExtractedType extracted);

        void WriteSchema(ExtractedItem item, PlanResult plan);
    }

    /// <summary>
    /// Turns a schema or a composition member into a type reference (ApiClientGeneration.ServerEmitter).
    /// </summary>
    internal interface ITypeReferenceResolver
    {
        ITypeReference ToTypeInfo(SchemaDefinition schema);

        ITypeReference ToTypeInfo(CompositeMemberInfo member);
    }
}
