/*
 * Declares only contracts, with no implementations: fluent builder interfaces in Builders, OpenAPI
 * model interfaces and enums in App.OpenApi.Models, and single-purpose processing and naming
 * interfaces in App.Bootstrap. Builder methods return their own interface so calls can be chained,
 * and IRuleChain reaches IRuleOptions through Action callbacks. The nullable context enabled here
 * makes every unannotated reference type in these signatures non-nullable, and only the parameters
 * and returns marked with ? admit null.
 */
#nullable enable
namespace Builders
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  
  /// <summary>
  /// Every method returns IRuleOptions, so selectors by member reference, runtime type, property
  /// name or plain name can be chained in one expression.
  /// </summary>
  internal interface IRuleOptions
  {
    
    IRuleOptions ForMember(ITypeReference typeReference);
    
    IRuleOptions ForType(System.Type type);
    
    /// <summary>
    /// enabled is a nullable bool defaulting to null, so omitting it passes a third state that is
    /// distinct from both true and false; WithName takes the same pair.
    /// </summary>
    IRuleOptions ForProperty(string name, System.Nullable<bool> enabled = default);
    IRuleOptions WithName(string name, System.Nullable<bool> enabled = default);
  }
  
  /// <summary>
  /// The For methods take an optional propertyName that defaults to null, while the Configure
  /// methods hand an IRuleOptions to a caller-supplied delegate, which ties the two builder
  /// interfaces together.
  /// </summary>
  internal interface IRuleChain
  {
    
    IRuleChain ForProperty(string name, string? propertyName = null);
    
    IRuleChain ConfigureProperty(string name, System.Action<IRuleOptions> configure);
    
    IRuleChain ForProperties(System.Collections.Generic.IEnumerable<string> names);
    
    IRuleChain ForMember(ITypeReference member, string? propertyName = null);
    
    IRuleChain ConfigureMember(ITypeReference member, System.Action<IRuleOptions> configure);
    
    /// <summary>
    /// Because of params, a call with no arguments receives a zero-length array rather than null,
    /// although a caller can still pass null explicitly.
    /// </summary>
    IRuleChain ForMembers(params ITypeReference[] arguments);
  }
  
  internal interface IInterfaceBuilder
  {
    
    /// <summary>
    /// params lets callers list implementations inline, and the builder is returned so further
    /// calls can follow.
    /// </summary>
    IInterfaceBuilder IncludeInterfaces(params App.OpenApi.Filters.IImplementation[] interfaces);
  }
  
  /// <summary>
  /// The AddMember overloads differ only in how the member type is given (System.Type,
  /// ITypeReference or a string) and whether an owner type follows it, and every overload in this
  /// interface ends with the same optional nullable, optional, comment and decorator parameters.
  /// </summary>
  internal interface ISchemaWriter
  {
    
    /// <summary>
    /// nullable defaults to null rather than false, so leaving it out is a separate case from
    /// declaring the member non-nullable, whereas optional is a plain bool that defaults to false.
    /// </summary>
    ISchemaWriter AddMember(System.Type type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(ITypeReference type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    /// <summary>
    /// AddMemberVariant has the same parameter list as the matching AddMember, so the method name
    /// alone selects between them.
    /// </summary>
    ISchemaWriter AddMemberVariant(System.Type type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    /// <summary>
    /// Overload resolution tells this from the shorter System.Type overload by the second argument:
    /// passing a Type there picks this one, and passing a string picks the other.
    /// </summary>
    ISchemaWriter AddMember(System.Type type, System.Type ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    ISchemaWriter AddMemberVariant(ITypeReference type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(ITypeReference type, ITypeReference ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(System.Type type, ITypeReference ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(string type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    /// <summary>
    /// configureType has no default and comes before nullable, so this overload is chosen only when
    /// a third argument of type Action&lt;IValueWriter&gt; is supplied.
    /// </summary>
    ISchemaWriter AddMember(string type, string name, System.Action<IValueWriter> configureType, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
  }
  
  /// <summary>
  /// SpecialName flags GetHandler in metadata as a special-name member, which compilers and
  /// reflection-based tools may treat differently from an ordinary method.
  /// </summary>
  internal interface TypeDescriptor
  {
    
    [System.Runtime.CompilerServices.SpecialName()]
    App.OpenApi.Models.ExtractedItem GetHandler();
  }
}
namespace App.OpenApi.Models
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  
  /// <summary>
  /// Members take values from 0 in declaration order, so Get is the default. Inserting or
  /// reordering a member shifts the number of every member after it.
  /// </summary>
  internal enum HttpMethod
  {
    
    Get,
    
    Put,
    
    Post,
    
    Delete,
    
    Options,
    
    Head,
    
    Patch,
    
    /// <summary>
    /// Trace is the eighth member, so its value is 7, and casting an int outside 0 to 7 still
    /// succeeds but yields a value that matches no named member.
    /// </summary>
    Trace,
  }
  
  /// <summary>
  /// There is no None member, so default(HttpVerbKind), and any unset field of this type, reads as
  /// Path.
  /// </summary>
  internal enum HttpVerbKind
  {
    
    Path,
    
    Query,
    
    Header,
    
    Cookie,
    
    Body,
  }
  
  /// <summary>
  /// Because the contract extends IDisposable, whoever obtains a reader is responsible for
  /// disposing it once the ReadAsync calls finish.
  /// </summary>
  internal interface IHttpDocumentReader :
    System.IDisposable
  {
    
    System.Threading.Tasks.Task<string> ReadAsync(string path);
  }
  
  internal interface IOperationRegistry
  {
    
    void Register(string key, Operation operation);
    
    /// <summary>
    /// The return type carries no ?, so under the enabled nullable context Find declares no null
    /// result for a missing key.
    /// </summary>
    Operation Find(string key);
    
    System.Collections.Generic.List<Operation> GetAll();
  }
  
  /// <summary>
  /// This is an interface that stores SchemaDefinition entries by name, finds them by name or by
  /// OpenApiSchema, exposes them as dictionaries through Entries and Snapshot, and maps a name back
  /// to an OpenApiSchema through ToSchema.
  /// </summary>
  internal interface GenerationOptions
  {
    
    void Add(string name, SchemaDefinition schema);
    
    /// <summary>
    /// This differs from Add only by the extra source OpenApiSchema, which has the same type as the
    /// argument GetBySchema takes.
    /// </summary>
    void AddWithSource(string name, SchemaDefinition schema, Microsoft.OpenApi.Models.OpenApiSchema source);
    
    SchemaDefinition Get(string name);
    
    SchemaDefinition GetBySchema(Microsoft.OpenApi.Models.OpenApiSchema schema);
    
    System.Collections.Generic.Dictionary<string, SchemaDefinition> Entries();
    string Resolve(string name);
    System.Collections.Generic.Dictionary<string, object> Snapshot();
    
    Microsoft.OpenApi.Models.OpenApiSchema ToSchema(string name);
  }
  
  internal interface IOperationCollector
  {
    
    System.Collections.Generic.List<App.OpenApi.Filters.OperationItem> CollectOperations(Microsoft.OpenApi.Models.OpenApiDocument document);
  }
  
  internal interface IParameterMapper
  {
    
    /// <summary>
    /// A single parameter maps to one HeaderSpec and also receives its index, whereas
    /// MapRequestBody returns a list and takes no index.
    /// </summary>
    HeaderSpec MapParameter(Microsoft.OpenApi.Models.OpenApiParameter parameter, string path, Microsoft.OpenApi.Models.OperationType operationType, int index);
    
    System.Collections.Generic.List<HeaderSpec> MapRequestBody(Microsoft.OpenApi.Models.OpenApiRequestBody requestBody, string path, Microsoft.OpenApi.Models.OperationType operationType);
  }
  
  /// <summary>
  /// default(SchemaKind) is Unknown. The members after AnyOf are other names, used by callers, for
  /// the kinds above them.
  /// </summary>
  internal enum SchemaKind
  {
    
    Unknown,
    
    Primitive,
    
    ConstrainedPrimitive,
    
    Enumeration,
    
    Array,
    
    Object,
    
    Union,
    
    Intersection,
    
    Reference,
    
    Dictionary,
    
    Any,
    
    Date,
    
    Literal,
    
    Body,
    
    AnyOf,
    
    /// <summary>
    /// Several names here share one value, so Enum.ToString on such a value may return any of its
    /// names, and code should compare values rather than names.
    /// </summary>
    PrimitiveSchema = Primitive,
    
    ComplexPrimitiveSchema = ConstrainedPrimitive,
    
    EnumSchema = Enumeration,
    
    /// <summary>
    /// Enumeration is 3, so Enum, StringEnum and every other enum-style alias are also 3, and a
    /// switch that lists two of them as cases fails to compile with a duplicate case label.
    /// </summary>
    Enum = Enumeration,
    
    StringEnum = Enumeration,
    
    NumberEnum = Enumeration,
    
    IntegerEnum = Enumeration,
    
    OneOfEnum = Enumeration,
    
    AnyOfEnum = Enumeration,
    
    FlagEnum = Enumeration,
    
    ArraySchema = Array,
    
    UnionSchema = Union,
    
    OneOf = Union,
    
    Composite = Union,
    
    AllOf = Intersection,
    
    AnyOfReference = Reference,
    
    Alias = ConstrainedPrimitive,
    
    Map = Dictionary,
    
    FreeForm = Any,
    
    FreeFormType = Any,
    
    /// <summary>
    /// ReferenceSchema equals Any (10), not Reference (8), while AnyOfReference does equal
    /// Reference, so a check for SchemaKind.Reference does not match ReferenceSchema.
    /// </summary>
    ReferenceSchema = Any,
  }
  
  /// <summary>
  /// String is the first member, so an unset SchemaValueType reads as String.
  /// </summary>
  internal enum SchemaValueType
  {
    
    String,
    
    Number,
    
    Integer,
    
    Boolean,
    
    Object,
    
    DateTime,
  }
  
  internal enum AnnotationKind
  {
    
    Any,
    
    FreeForm,
    
    TypedFreeForm,
    
    ObjectFreeFormType,
    
    FreeFormType,
  }
  
  internal enum ReferenceKind
  {
    
    Schemas,
    
    Parameters,
    
    Responses,
    
    Examples,
    
    RequestBodies,
    
    Headers,
    
    SecuritySchemes,
    
    Links,
    
    Callbacks,
    
    /// <summary>
    /// Schema is another name for Schemas, so both are 0, which is also the default of
    /// ReferenceKind.
    /// </summary>
    Schema = Schemas,
  }
  
  internal enum UnionKind
  {
    
    OneOf,
    
    AnyOf,
    
    AllOf,
  }
  
  internal enum FacetKind
  {
    
    Generated,
    
    Synthetic,
    
    Composition,
    
    Interface,
    
    Response,
    
    Polymorphic,
  }
  
  internal enum ErrorCategory
  {
    
    /// <summary>
    /// Unknown is first, so an ErrorCategory that was never assigned reads as Unknown rather than
    /// as a real category.
    /// </summary>
    Unknown,
    
    Syntax,
    
    Type,
    
    Reference,
    
    Constraint,
    
    Format,
    
    Security,
    
    Internal,
  }
}
namespace App.Bootstrap
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  
  internal interface ISchemaSorter
  {
    
    /// <summary>
    /// The method returns void, so any new order can only be applied to the list passed in or held
    /// in the implementation's own state.
    /// </summary>
    void Sort(System.Collections.Generic.List<App.OpenApi.Models.HeaderSpec> parameters);
  }
  
  internal interface IResponseExtractor
  {
    
    App.OpenApi.Models.ResponseResult ResolveOperation(Microsoft.OpenApi.Models.OpenApiOperation operation, string path, Microsoft.OpenApi.Models.OperationType operationType);
  }
  
  internal interface ISchemaTypeExtractor
  {
    
    App.OpenApi.Models.ResponseEntry ResolveSchema(Microsoft.OpenApi.Models.OpenApiSchema schema, string path, Microsoft.OpenApi.Models.OperationType operationType, string statusCode);
  }
  
  internal interface IAllOfPropertyMerger
  {
    
    /// <summary>
    /// The result is returned as void, so it has to appear in the given schema, the dictionary or
    /// the implementation's state; MarkSchemaCycles and Flatten below follow the same shape.
    /// </summary>
    void CopyInheritedProperties(App.OpenApi.Models.SchemaDefinition schema, System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> baseSchemas);
  }
  
  internal interface ICanonicalPathUpdater
  {
    
    string ResolveReferencedTypeName(string path);
  }
  
  internal interface IExternalReferenceResolver
  {
    
    bool IsExternalReference(string schemaId);
    
    App.OpenApi.Models.SchemaDefinition CreateExternalTypePlaceholder(string schemaId);
  }
  
  internal interface IRootTypeDetector
  {
    
    void MarkSchemaCycles(System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> schemas);
  }
  
  internal interface ITypeCategorizer
  {
    
    void Flatten(System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> schemas);
  }
  
  internal interface IDocumentHydrator
  {
    
    void Hydrate(Microsoft.OpenApi.Models.OpenApiDocument document);
    
    /// <summary>
    /// Unlike the registry lookups, this return is marked nullable, so callers must handle a null
    /// SchemaDefinition.
    /// </summary>
    App.OpenApi.Models.SchemaDefinition? CreateTypeInfo(Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface ISchemaClassifier
  {
    
    App.OpenApi.Models.SchemaKind ResolveKind(Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface ISchemaRegistry
  {
    
    void NameSchema(string name, Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface IExtensionRemover
  {
    
    void ExtractFromDocument(Microsoft.OpenApi.Models.OpenApiDocument document);
  }
  
  internal interface IEnumTypeExtractor
  {
    
    void RenameSchema(string schemaId, Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface ITagSorter
  {
    
    void PostProcess(Microsoft.OpenApi.Models.OpenApiDocument document);
  }
  
  internal interface ISecurityMerger
  {
    
    void Clean(Microsoft.OpenApi.Models.OpenApiDocument document);
  }
  
  internal interface IDictionaryTypeExtractor
  {
    
    void CollectSchema(string schemaId, Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface ISchemaRegistrationPolicy
  {
    
    /// <summary>
    /// The bool result lets a caller branch on whether registration happened without catching an
    /// exception.
    /// </summary>
    bool TryRegisterSchema(Microsoft.OpenApi.Models.OpenApiSchema schema, string operationId);
  }
  
  internal interface IComponentPruner
  {
    
    void Optimize(Microsoft.OpenApi.Models.OpenApiDocument document);
  }
  
  internal interface IArrayTypeExtractor
  {
    
    void AliasSchema(string schemaId, Microsoft.OpenApi.Models.OpenApiSchema schema);
  }
  
  internal interface IInitializationStep
  {
    
    void Reset();
  }
  
  internal interface INameGenerator
  {
    
    /// <summary>
    /// usedNames is passed as a mutable HashSet, so an implementation can both check candidate
    /// names against it and add to it, and the same set must be shared across calls for names to
    /// stay distinct.
    /// </summary>
    string GenerateUniqueName(Abstractions.OperationModel model, System.Collections.Generic.HashSet<string> usedNames, string baseName, System.Collections.Generic.IEnumerable<Abstractions.OperationModel> models, AngularOptions options);
    
    string GenerateNameForNode(Abstractions.OperationModel model, string text, AngularOptions options);
    
    string GenerateNameForText(string text, string suffix, AngularOptions options);
    
    string GenerateName(string text, AngularOptions options);
    string BuildName(string text, AngularOptions options);
  }
  
  internal interface ITypeAnalyzer
  {
    
    ParameterGroup AnalyzeType(Abstractions.OperationModel model, Abstractions.OperationParameters parameters);
    
    System.Collections.Generic.List<Abstractions.ParameterModel> GetProperties(Abstractions.OperationModel model);
    
    System.Collections.Generic.List<Abstractions.ParameterModel> GetPropertiesInContext(Abstractions.OperationModel model, AngularOptions options);
    
    bool IsPropertyIncluded(Abstractions.ParameterModel parameter);
  }
  
  internal interface IPropertyVisitor
  {
    
    void Visit(Abstractions.ParameterModel parameter);
  }
  
  internal interface ITypeResolver
  {
    
    /// <summary>
    /// The second tuple element is a nullable delegate, so callers must check it before invoking it
    /// or passing it on to an ISchemaWriter overload.
    /// </summary>
    System.ValueTuple<string, System.Action<Builders.IValueWriter>?, Abstractions.OperationParameters> ResolveTypeName(Abstractions.OperationModel model, AngularOptions options);
    
    System.ValueTuple<Builders.ExtensionResult, Abstractions.OperationParameters> ResolveContractType(App.OpenApi.Filters.TypeDefinition definition, Abstractions.OperationModel model, AngularOptions options);
  }
  
  internal interface IServiceNaming
  {
    
    string ProvideName(string name, AngularOptions options);
    string ProvideAlias(string name, AngularOptions options);
    
    string ProvideNameForType(Abstractions.OperationModel model, AngularOptions options);
    
    /// <summary>
    /// This is the only naming method that takes a sequence of models, and it returns a
    /// ServiceDescription rather than a string.
    /// </summary>
    Abstractions.ServiceDescription ProvideNameForTypes(System.Collections.Generic.IEnumerable<Abstractions.OperationModel> models);
  }
}
