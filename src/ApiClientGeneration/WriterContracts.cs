using System;
using System.Collections.Generic;
using Abstractions;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Declares properties with plain, array and dictionary types (TypeReferenceWriter).
    /// </summary>
    internal interface INullablePropertyHelper
    {
        void AddInstance(ISchemaWriter writer, string name, string type, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddInstance(ISchemaWriter writer, string name, Builders.ITypeReference schema, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddInstance(ISchemaWriter writer, string name, Type type, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddInstance(ISchemaWriter writer, string name, string type, bool autoImport, Action<IValueWriter> configureMethod, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddArrayInstance(ISchemaWriter writer, string name, Builders.ITypeReference schema, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddArrayInstance(ISchemaWriter writer, string name, Type type, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddDictionaryInstance(ISchemaWriter writer, string name, Type keyType, Builders.ITypeReference valueType, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);

        void AddDictionaryInstance(ISchemaWriter writer, string name, Type keyType, Type valueType, bool autoImport, bool isOptional = false, Action<CommentBuilder> configureComment = null);
    }

    /// <summary>
    /// Maps an OpenAPI schema, or a type name with its format, to a CLR type (StringFormatter).
    /// </summary>
    internal interface TypeMapper
    {
        Type ConvertSchemaType(SchemaDefinition schema);

        Type ConvertTypeName(string schemaType, string schemaFormat);
    }

    /// <summary>
    /// Resolves type names against the known and built-in types (NameNormalizer).
    /// </summary>
    internal interface NameResolver
    {
        object ResolveType(string typeName);

        bool IsKnownType(string typeName);

        string ToPascalCase(string name);
    }

    /// <summary>
    /// Resolves the type reference of a property's schema (SchemaReferenceResolver).
    /// </summary>
    internal interface IReferenceResolver
    {
        Builders.ITypeReference ResolveReference(PropertyDefinition property, Builders.ITypeReference fallback);
    }

    /// <summary>
    /// Tells whether a schema reaches its own reference id again (CycleDetector).
    /// </summary>
    internal interface ICycleDetector
    {
        bool HasCycle(SchemaDefinition schema);
    }

    /// <summary>
    /// Plans the composed object types: names, references and helper flags (ItemResolver).
    /// </summary>
    internal interface IExtractedTypeMapper
    {
        PlanResult Resolve(List<SchemaDefinition> schemas);
    }

    /// <summary>
    /// A value with the name it is grouped under.
    /// </summary>
    internal class NamedUnion<TValue, TName>
    {
        public NamedUnion(TValue union, TName name)
        {
            Union = union;
            Name = name;
        }

        public TValue Union { get; }

        public TName Name { get; }
    }

    /// <summary>
    /// Runs on a written type after its properties (EmptyStateHook).
    /// </summary>
    internal interface IPostProcessor
    {
        void Execute(CallbackContext context, ISchemaWriter writer);
    }

    /// <summary>
    /// Tells whether a property points at an already known type (KnownReferenceMatcher).
    /// </summary>
    internal interface IKnownReferenceCheck
    {
        bool IsKnownReference(PropertyDefinition p);
    }

    /// <summary>
    /// Tells whether the allOf parts declare one property in conflicting ways (DocumentationWriter).
    /// </summary>
    internal interface IDocumentationWriter
    {
        bool HasConflictingProperties(List<string> allOfRefs);
    }

    /// <summary>
    /// Writes discriminated and expandable object properties (DiscriminatorResolver).
    /// </summary>
    internal interface IDiscriminatorResolver
    {
        void WriteProperty(ISchemaWriter please, string name, PropertyDefinition s, bool isRequired);

        void WriteExpandedProperty(ISchemaWriter please, string name, PropertyDefinition s, bool isRequired);
    }

    /// <summary>
    /// Writes an array-typed parameter (PropertyTypeWriter).
    /// </summary>
    internal interface ArrayParameterWriter
    {
        void WriteProperty(ISchemaWriter parentClass, string propertyName, string tsPropertyName, PropertyDefinition propertyInfo, bool isRequired);
    }

    /// <summary>
    /// Writes an object-typed parameter (UnionEmitter).
    /// </summary>
    internal interface ObjectParameterWriter
    {
        void AppendProperty(ISchemaWriter writer, string propertyName, string originalName, PropertyDefinition property, bool optional);
    }

    /// <summary>
    /// Writes any other parameter (ProjectWriter).
    /// </summary>
    internal interface PrimitiveParameterWriter
    {
        void WriteProperty(ISchemaWriter target, string sourceName, string propertyName, PropertyDefinition definition, bool isNullable);
    }

    /// <summary>
    /// Collects the implementations and names an operation's schema refers to (EnumEmitter).
    /// </summary>
    internal interface ParameterCollector
    {
        Workspace CollectReferences(Endpoint endpoint, SchemaDefinition schema, bool skip, List<string> unresolvedNames);
    }

    /// <summary>
    /// Narrows the parameters and required names of an operation (ModelValidator).
    /// </summary>
    internal interface ParameterFilter
    {
        FilterResult MergeSchemas(SchemaDefinition schema, Dictionary<string, PropertyDefinition> properties, HashSet<string> requiredNames, bool includeAll, List<string> includedReferences, List<string> additionalReferences);
    }

    /// <summary>
    /// Writes the properties of one emitted endpoint (OperationParameterWriter).
    /// </summary>
    internal interface IOperationProcessor
    {
        void Process(Endpoint endpoint, SchemaDefinition operation);
    }
}
