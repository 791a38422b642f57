#nullable enable
namespace Builders
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  
  internal interface IRuleOptions
  {
    
    IRuleOptions ForMember(ITypeReference typeReference);
    
    IRuleOptions ForType(System.Type type);
    
    /// <summary>
    /// enabled defaults to null, not false, so leaving it out is distinct from passing false.
    /// </summary>
    IRuleOptions ForProperty(string name, System.Nullable<bool> enabled = default);
    IRuleOptions WithName(string name, System.Nullable<bool> enabled = default);
  }
  
  internal interface IRuleChain
  {
    
    IRuleChain ForProperty(string name, string? propertyName = null);
    
    IRuleChain ConfigureProperty(string name, System.Action<IRuleOptions> configure);
    
    IRuleChain ForProperties(System.Collections.Generic.IEnumerable<string> names);
    
    IRuleChain ForMember(ITypeReference member, string? propertyName = null);
    
    IRuleChain ConfigureMember(ITypeReference member, System.Action<IRuleOptions> configure);
    
    /// <summary>
    /// Called with no arguments, params gives an empty array rather than null. Only an explicitly
    /// passed null array arrives as null.
    /// </summary>
    IRuleChain ForMembers(params ITypeReference[] arguments);
  }
  
  internal interface IInterfaceBuilder
  {
    
    /// <summary>
    /// Called with no arguments, this receives an empty array, not null.
    /// </summary>
    IInterfaceBuilder IncludeInterfaces(params App.OpenApi.Filters.IImplementation[] interfaces);
  }
  
  /// <summary>
  /// The member and owner types come as System.Type, ITypeReference or string across these
  /// overloads. A literal null in either position matches several overloads and fails to compile,
  /// so cast it or name the argument.
  /// </summary>
  internal interface ISchemaWriter
  {
    
    /// <summary>
    /// nullable defaults to null rather than false, which leaves nullability unstated, and optional
    /// defaults to false. Every overload shares these defaults. Keep them matching when editing, or
    /// the same call gets different defaults depending on the argument types.
    /// </summary>
    ISchemaWriter AddMember(System.Type type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(ITypeReference type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    ISchemaWriter AddMemberVariant(System.Type type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(System.Type type, System.Type ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    ISchemaWriter AddMemberVariant(ITypeReference type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(ITypeReference type, ITypeReference ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(System.Type type, ITypeReference ownerType, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    ISchemaWriter AddMember(string type, string name, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
    
    /// <summary>
    /// A literal null as the third argument fits both this overload and the one above, so the call
    /// fails to compile as ambiguous. Pass configureType or nullable by name.
    /// </summary>
    ISchemaWriter AddMember(string type, string name, System.Action<IValueWriter> configureType, System.Nullable<bool> nullable = default, bool optional = false, System.Action<CommentBuilder>? configureComment = null, System.Action<IPropertyMetadata>? configureDecorators = null);
  }
  
  internal interface TypeDescriptor
  {
    
    [System.Runtime.CompilerServices.SpecialName()]
    App.OpenApi.Models.ExtractedItem Context();
  }
}
namespace App.OpenApi.Models
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  
  /// <summary>
  /// Members take values from 0 in declaration order, so None is the default. Inserting or
  /// reordering a member shifts the number of every member after it.
  /// </summary>
  internal enum HttpMethod
  {
    
    None,
    
    Nullable,
    
    ReadOnly,
    
    WriteOnly,
    
    Deprecated,
    
    Required,
    
    Nullable2,
    
    Extended,
  }
  
  /// <summary>
  /// There is no None member, so default(HttpVerbKind), and any unset field of this type, reads as
  /// Get.
  /// </summary>
  internal enum HttpVerbKind
  {
    
    Get,
    
    Put,
    
    Post,
    
    Delete,
    
    Patch,
  }
  
  /// <summary>
  /// Disposable, so the code that creates a reader disposes it after its last ReadAsync.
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
    /// The result is declared non-null under the nullable context enabled at the top of the file. A
    /// missing key therefore cannot be reported by returning null without a compiler warning.
    /// </summary>
    Operation Find(string key);
    
    System.Collections.Generic.List<Operation> GetAll();
  }
  
  internal interface GenerationOptions
  {
    
    void Add(string name, SchemaDefinition schema);
    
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
    
    HeaderSpec MapParameter(Microsoft.OpenApi.Models.OpenApiParameter parameter, string path, Microsoft.OpenApi.Models.OperationType operationType, int index);
    
    System.Collections.Generic.List<HeaderSpec> MapRequestBody(Microsoft.OpenApi.Models.OpenApiRequestBody requestBody, string path, Microsoft.OpenApi.Models.OperationType operationType);
  }
  
  /// <summary>
  /// No member stands for an unknown kind, and default(SchemaKind) is Object.
  /// </summary>
  internal enum SchemaKind
  {
    
    Object,
    
    Array,
    
    String,
    
    Integer,
    
    Number,
    
    Boolean,
    
    Enum,
    
    OneOf,
    
    AllOf,
    
    AnyOf,
  }
  
  internal enum SchemaValueType
  {
    
    Path,
    
    Query,
    
    Header,
    
    Cookie,
  }
  
  internal enum AnnotationKind
  {
    
    Pascal,
    
    Camel,
    
    Snake,
  }
  
  internal enum ReferenceKind
  {
    
    Json,
    
    Xml,
    
    Form,
    
    Text,
    
    Html,
    
    Multipart,
    
    Stream,
    
    Image,
    
    Other,
  }
  
  internal enum UnionKind
  {
    
    Public,
    
    Internal,
    
    Private,
  }
  
  internal enum FacetKind
  {
    
    Literal,
    
    Generated,
    
    Default,
    
    Custom,
  }
  
  /// <summary>
  /// Unknown is member 0 and so is the value of an unset ErrorCategory.
  /// </summary>
  internal enum ErrorCategory
  {
    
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
    /// Returns nothing, so any new order can only be seen through the list passed in.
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
    
    void MergeSchema(App.OpenApi.Models.SchemaDefinition schema, System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> baseSchemas);
  }
  
  internal interface ICanonicalPathUpdater
  {
    
    string FormatName(string path);
  }
  
  internal interface IExternalReferenceResolver
  {
    
    bool Contains(string schemaId);
    
    App.OpenApi.Models.SchemaDefinition Lookup(string schemaId);
  }
  
  internal interface IRootTypeDetector
  {
    
    void Prune(System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> schemas);
  }
  
  internal interface ITypeCategorizer
  {
    
    void Flatten(System.Collections.Generic.Dictionary<string, App.OpenApi.Models.SchemaDefinition> schemas);
  }
  
  internal interface IDocumentHydrator
  {
    
    void BuildDocument(Microsoft.OpenApi.Models.OpenApiDocument document);
    
    App.OpenApi.Models.SchemaDefinition BuildSchema(Microsoft.OpenApi.Models.OpenApiSchema schema);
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
    
    void ValidateDocument(Microsoft.OpenApi.Models.OpenApiDocument document);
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
    
    bool IsEquivalent(Microsoft.OpenApi.Models.OpenApiSchema schema, string operationId);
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
    /// The middle item is declared nullable, so callers check it before invoking it.
    /// </summary>
    System.ValueTuple<string, System.Action<Builders.IValueWriter>?, Abstractions.OperationParameters> ResolveTypeName(Abstractions.OperationModel model, AngularOptions options);
    
    System.ValueTuple<Builders.ExtensionResult, Abstractions.OperationParameters> ResolveContractType(App.OpenApi.Filters.TypeDefinition definition, Abstractions.OperationModel model, AngularOptions options);
  }
  
  internal interface IServiceNaming
  {
    
    string ProvideName(string name, AngularOptions options);
    string ProvideAlias(string name, AngularOptions options);
    
    string ProvideNameForType(Abstractions.OperationModel model, AngularOptions options);
    
    Abstractions.ServiceDescription ProvideNameForTypes(System.Collections.Generic.IEnumerable<Abstractions.OperationModel> models);
  }
}
