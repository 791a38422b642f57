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
    /// matches no named level.
    /// </summary>
    InputSource Verbosity { get; set; }

    bool Enabled { get; set; }

    bool Strict { get; set; }

    List<Assembly> Assemblies { get; set; }

    string? ProjectName { get; set; }

    DirectoryInfo? OutputDirectory { get; set; }

    List<NamedEntry> NamedEntries { get; set; }

    List<RegexReplacement> Replacements { get; set; }

    List<NamedEntry> ExcludedEntries { get; set; }

    List<RegexReplacement> TypeReplacements { get; set; }

    List<RegexReplacement> FileReplacements { get; set; }

    List<Func<Type, bool>> TypeFilters { get; set; }

    Func<Type, bool>? ShouldIncludeType { get; set; }

    Action<string>? MessageHandler { get; set; }

    DefaultValue Scope { get; set; }

    List<Type>? ExcludedTypes { get; set; }

    bool CleanOutput { get; set; }

    List<ISchemaRoot> Schemas { get; set; }

    /// <summary>
    /// This list has no setter, so callers can only change it in place, unlike the other lists
    /// here.
    /// </summary>
    List<string> Imports { get; }

    Action<CompletionArgs>? ProgressHandler { get; set; }

    GenerationSettings ChangeKind { get; set; }

    List<TypeRule> TypeRules { get; set; }

    List<TypeConvention> TypeConventions { get; set; }

    List<Type> IncludedTypes { get; set; }

    List<string> Headers { get; set; }

    Func<Type, bool>? ShouldRenameType { get; set; }

    Func<Type, ConstructorInfo>? ConstructorSelector { get; set; }

    Func<Type, bool>? ShouldExcludeType { get; set; }

    GenerationOption Option { get; set; }

    List<Func<INamingContext, string>> TypeNameFormatters { get; set; }

    List<Func<INamingContext, string>> PropertyNameFormatters { get; set; }

    List<Func<INamingContext, string>> FileNameFormatters { get; set; }
  }

  /// <summary>
  /// Numbering starts at 1, so default(InputSource) is 0 and falls outside every named case.
  /// </summary>
  internal enum InputSource
  {
    Quiet = 1, Minimal = 2, Normal = 3, Detailed = 4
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
    bool ShowErrors { get; }

    bool ShowWarnings { get; }

    bool ShowInfo { get; }

    bool ShowDebug { get; }

    bool ShowTrace { get; }

    bool ShowTimings { get; }

    bool ShowFiles { get; }

    bool ShowTypes { get; }

    bool ShowSummary { get; }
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
  /// These Format overloads differ only by parameter type, so the compiler picks one from the
  /// argument's static type.
  /// </summary>
  internal interface IDeclarationFormatter
  {
    string Format(ScanOptions options);

    string Format(RuleOptions options);

    string Format(PropertyDefinition property);

    IEnumerable<string> Format(IEnumerable<string> lines);

    string Format(string text);

    string Format(TypeParameterList parameters);

    string Format(ModuleGroup group);

    string Format(ConstantMember constant);

    string Format(EnumDefinition definition);

    string Format(bool flag);

    string GetHeader();

    string GetFooter();

    InitializerKind GetInitializerKind(string name);

    string GetSeparator();

    string[] GetImports(ScanOptions options);

    bool IsSupported(Type type);

    string[] GetDefaultImports();

    string[] GetExports();

    string FormatProperty(string name, Type type, List<Type> types);

    void Reset();
  }

  /// <summary>
  /// Original is 0, so a default value keeps names as they are.
  /// </summary>
  internal enum InitializerKind
  {
    Original = 0, Pascal = 1, Camel = 2, Snake = 3, Kebab = 4
  }
}
