#nullable enable
using System;
using System.Collections.Generic;
using System.Reflection;
using Annotations;

namespace App.Extensions
{
  internal interface IPropertyNameResolver
  {
    string GetPropertyName(Type type, PropertyInfo property);
  }

  internal interface ITypeNameMapper
  {
    string FormatType(Type type);

    string FormatType(Type type, Type? ownerType);
  }

  /// <summary>
  /// None is 0, so an unassigned value means None.
  /// </summary>
  internal enum PropertyMode
  {
    None = 0, Optional = 1, Manual = 2, Required = 3, IncludeOnClass = 4
  }

  internal interface IProjectContext
  {
    void Register(Type type);

    void Clear();

    IEnumerable<Type> Types { get; }
  }

  internal interface ITypeCollector
  {
    List<Type> Collect();
  }

  internal interface ITypeFormatter
  {
    string Format(List<Type> types, string name);
  }

  internal interface IStringNormalizer
  {
    string Normalize(string text);

    string Normalize(string text, bool flag);
  }

  internal interface IOutputResolver
  {
    OutputPath Resolve(DefaultValue scope, string name, string directory);
  }

  internal interface IMemberProvider
  {
    IEnumerable<ConstructorParameter> GetParameterDescriptors(Type type);
  }

  internal interface IParameterListBuilder
  {
    Tuple<string, IEnumerable<Type>> Build(Type type);
  }

  internal interface PropertyRegistryBase
  {
    void Add(PropertyInfo property);

    bool Contains(PropertyInfo property);

    void Clear();

    IEnumerable<PropertyInfo> Properties { get; }
  }

  /// <summary>
  /// Each step returns the builder so calls can chain. Apply returns void, so it must come last.
  /// </summary>
  internal interface IConstructorRuleBuilder
  {
    IConstructorRuleBuilder AddNamePattern(string name);

    IConstructorRuleBuilder AddNamePatternWithMapping(string name, string value);

    IConstructorRuleBuilder AddTypePredicate(Func<Type, bool> predicate);

    IConstructorRuleBuilder AddNameMapping(string name, string newName);

    IConstructorRuleBuilder AddExcludedNamePattern(string name);

    IConstructorRuleBuilder AddExcludedNamePatternWithMapping(string name, string value);

    IConstructorRuleBuilder AddExcludedNameMapping(string name, string value);

    void SetTypePredicate(Func<Type, bool> predicate);
  }

  /// <summary>
  /// Global is 0, so a write mode left unset is Global, which writes like Always, as does
  /// ModulePerPath, the default of the folder-writing hosts. WhenChanged rewrites a file whose code
  /// changed, and OnlyWhenNew writes only files that do not exist.
  /// </summary>
  internal enum DefaultValue
  {
    Global = 0, Namespace = 1, TypeLocal = 2,
    Always = Global, ModulePerPath = Global,
    WhenChanged = Namespace, OnlyWhenModelChanged = Namespace,
    OnlyWhenNew = TypeLocal
  }

  /// <summary>
  /// Numbering of the change kinds starts at 1; the same setting holds how interfaces are
  /// generated (None is 0) and how missing types are handled (Generate stops the run, Resolve
  /// adds them).
  /// </summary>
  internal enum GenerationSettings
  {
    Added = 1, Modified = 2, Removed = 3,
    None = 0, Always = 4, All = Always, AllTypes = Always, OnlyWhenNotExistent = 5,
    Generate = 6, Resolve = 7
  }

  /// <summary>
  /// The generation strategy chosen through WithGenerationStrategy; the host stores it, and its callers
  /// name no member.
  /// </summary>
  internal enum GenerationOption
  {
  }
}
