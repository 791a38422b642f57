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
    string GetTypeName(Type type);

    string GetTypeName(Type type, Type? ownerType);
  }

  /// <summary>
  /// None is 0, so an unassigned value means None.
  /// </summary>
  internal enum PropertyMode
  {
    None = 0, Direct = 1, Recursive = 2, Cached = 3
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
    IEnumerable<ConstructorParameter> GetParameters(Type type);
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
    IConstructorRuleBuilder Add(string name);

    IConstructorRuleBuilder Add(string name, string value);

    IConstructorRuleBuilder Where(Func<Type, bool> predicate);

    IConstructorRuleBuilder Rename(string name, string newName);

    IConstructorRuleBuilder Remove(string name);

    IConstructorRuleBuilder Replace(string name, string value);

    IConstructorRuleBuilder Map(string name, string value);

    void Apply(Func<Type, bool> predicate);
  }

  /// <summary>
  /// Global is 0, so a scope left unset is Global.
  /// </summary>
  internal enum DefaultValue
  {
    Global = 0, Namespace = 1, TypeLocal = 2
  }

  /// <summary>
  /// Numbering starts at 1, so 0 is not a named change kind.
  /// </summary>
  internal enum GenerationSettings
  {
    Added = 1, Modified = 2, Removed = 3
  }
}
