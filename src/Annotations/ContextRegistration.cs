#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Extensions;
using App.Files;
using App.PropertyTracking;
using EvteNia.Core.Options.Fluent;

namespace Annotations
{
  /// <summary>
  /// Only the members marked with ? may hold null under the enabled nullable context; every other
  /// member is declared non-null.
  /// </summary>
  internal interface ContextRegistration
  {
    /// <summary>
    /// Its type is InputSource, whose members start at 1, so a value left at default is 0 and
    /// matches no named source.
    /// </summary>
    InputSource GetInputSource();

    bool Verbose { get; set; }

    bool CleanDestination { get; set; }

    List<Assembly> GetAssemblies();

    string? SourceDirectory { get; set; }

    DirectoryInfo? OutputDirectory { get; set; }

    List<NamedEntry> MatchNamespaces { get; }

    List<RegexReplacement> GetReplacements();

    List<NamedEntry> MatchTypeNames { get; }

    List<RegexReplacement> NamespaceReplacements { get; }

    List<RegexReplacement> GetNameReplacements();

    List<Func<Type, bool>> MatchTypePredicates { get; }

    Func<Type, bool>? ShouldIncludeType { get; set; }

    Action<string>? MessageHandler { get; set; }

    DefaultValue GenerationDefault { get; set; }

    List<Type> ExcludedTypes { get; }

    bool UnifiedDependencies { get; set; }

    List<ISchemaRoot> GetSchemaRoots();

    /// <summary>
    /// Like the other lists here it has no setter, so callers can only change it in place.
    /// </summary>
    List<string> ExcludedTypeNames { get; }

    Action<CompletionArgs>? ProgressHandler { get; set; }

    GenerationSettings InterfaceGeneration { get; set; }

    List<TypeRule> NamingRules { get; }

    List<TypeConvention> DynamicTemplates { get; }

    List<Type>? IncludedTypes { get; set; }

    List<string> CleanDirectories { get; }

    Func<Type, bool>? ShouldRenameType { get; set; }

    Func<Type, ConstructorInfo>? ConstructorSelector { get; set; }

    Func<Type, bool>? ShouldExcludeType { get; set; }

    GenerationOption GenerationMode { get; set; }

    List<Func<INamingContext, string>> TypeNameTransformers { get; }

    List<Func<INamingContext, string>> PathTransformers { get; }

    List<Func<INamingContext, string>> FileNameTransformers { get; }
  }

  /// <summary>
  /// Numbering starts at 1, so default(InputSource) is 0 and falls outside every named case.
  /// </summary>
  internal enum InputSource
  {
    Quiet = 1, Minimal = 2, Normal = 3, Detailed = 4,
    File = 5, Assemblies = 6, SchemaRoots = 7, TypeList = 8,
    // An assembly read from a file is taken by its exported types.
    ExportedAssemblies = File
  }

  /// <summary>
  /// The kind of input a host was built from; each kind names the InputSource that reads it.
  /// </summary>
  internal enum RuntimeKind
  {
    OpenApiWithTypes = InputSource.SchemaRoots,
    AttributesWithTypes = InputSource.Assemblies,
    FromSource = InputSource.File,
    TypesWithOpenApi = InputSource.TypeList
  }

  internal interface IExtensionProvider
  {
    string ResolveName(RenderRequest request);

    string ResolveName(string first, string second, string third);

    string ResolveName(Type type);

    string ResolveName(string name);
  }

  internal interface ILogger
  {
    bool EmitHeader();

    bool BlankLineAfterHeader();

    bool DeclarationFirst();

    bool BlankLineAfterImports();

    bool EmitConstructors();

    bool UseTypeNameInitializers();

    bool SkipConstructor();

    bool BlankLineAfterDeclaration();

    bool AllowDuplicateProperties();

    bool UseFullTypeNames();
  }

  internal interface TextSink
  {
    string Write(string text);

    string WriteLine(string text);

    string Indent(string text);

    string Format(string text, Type type, bool flag);

    string GetText();
  }

  internal interface INamingService
  {
    string GetName(string name);
  }

  internal enum ReferenceKind
  {
    /// <summary>
    /// Preserve is 0, so an unassigned value of this type means Preserve.
    /// </summary>
    Preserve = 0, Lower = 1, Upper = 2
  }

  internal interface FormatterBase
  {
    string Indent(int level);

    string Format(string text, bool flag);

    string NewLine();
  }

  internal interface DocFormatterBase
  {
    string FormatComment(string text, string prefix);

    string FormatComment(string text);
  }

  internal interface IConstructorFormatter
  {
    string FormatSignature(ConstructorContext context);

    string FormatBody(ConstructorContext context);
  }

  internal interface ISourceCustomizer
  {
    string Customize(string name, string source, List<Type> types);
  }

  internal interface IOwnerTypeNameProvider
  {
    string GetTypeName(string name, Type type, Type? ownerType);
  }

  /// <summary>
  /// Renders the parts of a TypeScript declaration: the type and heritage clause, members, enum
  /// bodies, braces and the imports a file needs.
  /// </summary>
  internal interface IDeclarationFormatter
  {
    string RenderTypeDeclaration(ScanOptions options);

    string RenderHeritageClause(RuleOptions options);

    string RenderPropertyDeclaration(PropertyDefinition property);

    IEnumerable<string> NormalizeLines(IEnumerable<string> lines);

    string RenderOptionalName(string text);

    string RenderTypeParameters(TypeParameterList parameters);

    string RenderGenericType(ModuleGroup group);

    string RenderConstantMember(ConstantMember constant);

    string RenderEnumBody(EnumDefinition definition);

    string RenderOverrideKeyword(bool flag);

    string RenderOpenBrace();

    string RenderCloseBrace();

    InitializerKind ClassifyInitializer(string name);

    string RenderEmpty();

    string[] GetBaseTypeNames(ScanOptions options);

    bool ShouldEmitType(Type type);

    string[] GetImports();

    string[] GetDecorators();

    string MapTypeName(string name, Type type, List<Type> types);

    void Finish();
  }

  /// <summary>
  /// None is 0, so a default value writes no initializer.
  /// </summary>
  internal enum InitializerKind
  {
    None = 0, EmptyObject = 1, EmptyArray = 2, EmptyDictionary = 3, CustomValue = 4
  }
}
