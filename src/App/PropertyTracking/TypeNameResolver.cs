/*
 * Turns CLR types into the names, paths and sample objects that a generated schema uses.
 * TypeNameResolver builds definition keys and numbers types that belong to registered generic
 * groups. TypeConfigurationRegistrar runs the configured transformer chains over a NamingContext
 * and writes any changes back to the type's configuration. InstanceResolver builds example objects
 * by reflection and caches them by type. NamespacePathBuilder and ColumnProvider project
 * registered types into name, slash path and generic suffix, and ProcessExitNotifier relays
 * process exit to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Annotations;
using App.Extensions;
using Builders;

namespace App.PropertyTracking
{
    internal class TypeNameResolver : ILogSink
    {
        private readonly ITypeDescriptorProvider namingService;
        private readonly IProjectContext typeExtractor;
        private readonly Annotations.ITypeNameResolver schemaSuffixResolver;
        private readonly ITypeNamer typeNameService;
        private readonly IStringNormalizer filePathService;
        private readonly TextSink definitionKeySink;
        /// <summary>
        /// Each inner list is one registered group of types, kept in registration order; a type's
        /// 1-based position inside its group becomes its numeric name suffix.
        /// </summary>
        private readonly List<List<Type>> unionTypes = new List<List<Type>>();

        public TypeNameResolver(ITypeDescriptorProvider namingService, Annotations.ITypeNameResolver schemaSuffixResolver, IStringNormalizer filePathService, ITypeNamer typeNameService, IProjectContext typeExtractor, TextSink definitionKeySink)
        {
            this.namingService = namingService;
            this.schemaSuffixResolver = schemaSuffixResolver;
            this.filePathService = filePathService;
            this.typeNameService = typeNameService;
            this.typeExtractor = typeExtractor;
            this.definitionKeySink = definitionKeySink;
        }

        /// <summary>
        /// Uses a configured full name as the key verbatim when one is set; otherwise it normalizes
        /// the namer's name. It then appends the suffix resolver's output and lets the sink format
        /// the result, telling it whether an alias was used.
        /// </summary>
        public string ResolveTypeName(Type type)
        {
            var configuration = this.namingService.ResolveNode(type);
            var configurationAlias = configuration?.GetFullName();
            var isAliasSet = !string.IsNullOrEmpty(configurationAlias);
            var schemaName = isAliasSet ? configurationAlias : this.typeNameService.GetName(type);
            // An alias is kept exactly as configured, so only the name derived by convention goes
            // through the normalizer.
            var definitionKey = isAliasSet ? schemaName : this.filePathService.Normalize(schemaName);
            var schemaSuffix = this.schemaSuffixResolver.GetTypeName(type);
            definitionKey += schemaSuffix;
            return this.definitionKeySink.Format(definitionKey, type, isAliasSet);
        }

        public string ResolveRegisteredName(Type type)
        {
            // Registration happens before the group check, so a grouped type is still registered
            // with the project context.
            this.typeExtractor.Register(type);

            if (IsGenericRegistered(type))
            {
                return this.GenerateIndexedName(type);
            }

            return this.typeNameService.GetName(type);
        }

        /// <summary>
        /// Example: with a group [A&lt;&gt;, B&lt;&gt;] and the input B&lt;int&gt;, the definition
        /// B&lt;&gt; sits at index 1, so the suffix is 2 and the result is the convention name of
        /// B&lt;&gt; followed by "2".
        /// </summary>
        public string GenerateIndexedName(Type type)
        {
            var schemaGenericType = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
            // Single throws unless the generic definition appears in exactly one group, so callers
            // should check IsGenericRegistered first and avoid putting one type in two groups.
            var genericTypeIndex = this.unionTypes.Single(x => x.Contains(schemaGenericType)).IndexOf(schemaGenericType) + 1;
            var schemaName = this.GetConventionName(schemaGenericType);
            return $"{schemaName}{genericTypeIndex}";
        }

        public bool IsGenericRegistered(Type type)
        {
            // Matches either the exact type or, for a constructed generic, its open definition, so
            // registering List<> also covers List<int>.
            return this.unionTypes.Any(x => x.Contains(type)) || type.IsGenericType && this.unionTypes.Any(x => x.Contains(type.GetGenericTypeDefinition()));
        }

        public void RegisterGenericGroup(IEnumerable<Type> types)
        {
            // The sequence is copied into a list, so later changes to the caller's collection do
            // not alter the group.
            this.unionTypes.Add(types.ToList());
        }

        public void ClearGenericGroups()
        {
            this.unionTypes.Clear();
        }

        public string GetConventionName(Type type)
        {
            this.typeExtractor.Register(type);
            return this.typeNameService.GetName(type);
        }
    }

    internal class TypeConfigurationRegistrar : ITypeConfigurationRegistrar
    {
        private readonly ContextRegistration _namingService;
        private readonly IStringNormalizer _filePathService;
        private readonly ITypeNamer _typeNameService;

        public TypeConfigurationRegistrar(ContextRegistration configuration, IStringNormalizer filePathService, ITypeNamer typeNameService)
        {
            _namingService = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _filePathService = filePathService;
            _typeNameService = typeNameService;
        }

        private readonly HashSet<Type> _configuredTypes = new HashSet<Type>();

        /// <summary>
        /// Names a type once. It runs the type-name, path and file-name transformer stages in that
        /// order, and each stage receives the context as left by the one before it.
        /// </summary>
        public void Configure(Type type, ItemResolution typeConfiguration)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (typeConfiguration == null)
            {
                throw new ArgumentNullException(nameof(typeConfiguration));
            }

            // A type equivalent to one already configured is skipped, so repeated calls are
            // harmless. The check runs before nullable unwrapping, so it compares the incoming
            // type as given.
            if (_configuredTypes.Any(x => TypeExtensions.IsEquivalentTo(x, type)))
            {
                return;
            }

            if (TypeExtensions.IsNullableType(type))
            {
                // A nullable value type is named after its single underlying type, so int? and int
                // share one configuration entry.
                type = type.GetGenericArguments().Single();
            }

            _configuredTypes.Add(type);

            var typeName = this._typeNameService.GetName(type);
            var fileName = _filePathService.Normalize(typeName);

            // The starting context holds the namer's name, its normalized file form and the
            // namespace, with a null namespace stored as an empty string.
            var configuration = new NamingContext(typeName, fileName, type.Namespace ?? string.Empty);

            this.ConfigureTypeName(typeConfiguration, ref configuration);
            this.ConfigurePath(typeConfiguration, ref configuration);
            this.ConfigureFileName(typeConfiguration, ref configuration);
        }

        private void ConfigureTypeName(ItemResolution typeConfiguration, ref NamingContext context)
        {
            // Runs only when at least one transformer is registered; otherwise the configuration
            // is left untouched.
            if (this._namingService.TypeNameTransformers.Any())
            {
                foreach (var typeNameConfiguration in this._namingService.TypeNameTransformers)
                {
                    var configurationTypeName = typeNameConfiguration(context);

                    // A transformer that returns null or empty leaves the context as it was. A
                    // non-empty result replaces the type name and recomputes the file name from
                    // it, so later transformers see both changes.
                    if (!string.IsNullOrEmpty(configurationTypeName))
                    {
                        context = new NamingContext(configurationTypeName, this._filePathService.Normalize(configurationTypeName), context.Path);
                    }
                }

                // The name is written back only when it differs from the related type's Name,
                // which avoids storing a redundant override.
                if (context.TypeName != typeConfiguration.Relationship.Name)
                {
                    typeConfiguration.SetColumnName(context.TypeName);
                }
            }
        }

        private void ConfigurePath(ItemResolution typeConfiguration, ref NamingContext context)
        {
            if (this._namingService.PathTransformers.Any())
            {
                // An existing table name replaces the namespace as the starting path, so
                // transformers build on it rather than on the raw namespace.
                if (typeConfiguration.HasTableName())
                {
                    context = new NamingContext(context.TypeName, context.FileName, typeConfiguration.GetTableName());
                }

                foreach (var pathConfiguration in this._namingService.PathTransformers)
                {
                    var configurationPath = pathConfiguration(context);

                    // Only null counts as no answer here, unlike the name stages, so a transformer
                    // can set the path to an empty string on purpose.
                    if (configurationPath != null)
                    {
                        context = new NamingContext(context.TypeName, context.FileName, configurationPath);
                    }
                }

                // The path is saved only when it differs from the related type's namespace, with a
                // null namespace compared as an empty string.
                if (context.Path != (typeConfiguration.Relationship.Namespace ?? string.Empty))
                {
                    typeConfiguration.SetTableName(context.Path);
                }
            }
        }

        private void ConfigureFileName(ItemResolution typeConfiguration, ref NamingContext context)
        {
            // The stage is skipped entirely when a name suffix is already configured.
            if (!typeConfiguration.HasNameSuffix() && this._namingService.FileNameTransformers.Any())
            {
                foreach (var fileNameConfiguration in this._namingService.FileNameTransformers)
                {
                    var configurationFileName = fileNameConfiguration(context);

                    if (!string.IsNullOrEmpty(configurationFileName))
                    {
                        context = new NamingContext(context.TypeName, configurationFileName, context.Path);
                    }
                }

                // An empty file name is never stored as a prefix.
                if (!string.IsNullOrEmpty(context.FileName))
                {
                    typeConfiguration.SetNamePrefix(context.FileName);
                }
            }
        }
    }

    /// <summary>
    /// 類型實體生成器類，實現了 <see cref="IInstanceResolver"/> 介面。
    /// </summary>
    internal class InstanceResolver : IInstanceResolver
    {
        private readonly IObjectFactory instanceProvider;
        private readonly IValueGenerator enumService;
        private readonly IConstructorLookup instanceGeneratorConfigure;
        private readonly IKnownTypeRules knownTypeRules;
        /// <summary>
        /// Holds the instances built so far, keyed by concrete type. InstanceCache exposes this
        /// same dictionary.
        /// </summary>
        private readonly Dictionary<Type, object> _dictionary = new Dictionary<Type, object>();

        public InstanceResolver(IObjectFactory instanceProvider, IValueGenerator enumService, IConstructorLookup instanceGeneratorConfigure, IKnownTypeRules knownTypeRules)
        {
            this.instanceProvider = instanceProvider;
            this.enumService = enumService;
            this.instanceGeneratorConfigure = instanceGeneratorConfigure;
            this.knownTypeRules = knownTypeRules;
        }

        /// <summary>
        /// 取得類型實體。
        /// </summary>
        /// <param name="type">要取得的類型。</param>
        /// <param name="nullable">表示是否接受可以為 null 的實體。</param>
        /// <returns>返回指定類型的實例。</returns>
        public object Resolve(Type type, bool nullable)
        {
            var instance = this.GetObject(type, nullable);
            // The value generator is reset after each top-level resolution, while recursive calls
            // within one resolution share its state.
            this.enumService.Reset();
            return instance;
        }

        private object GetObject(Type type, bool nullable)
        {
            // Generic collections and concrete types are built as given. Interfaces and abstract
            // types are replaced by the first concrete type found that can be assigned to them.
            var typeToCreateInstanceFor = TypeExtensions.IsGenericCollection(type) || (!type.IsInterface && !type.IsAbstract) ? type : FindImplementation(type);

            if (typeToCreateInstanceFor == null && (type.IsInterface || type.IsAbstract))
            {
                // When no implementation exists, nullable requests get null and others get a plain
                // object.
                return nullable ? null : new object();
            }

            if (typeToCreateInstanceFor != null && (this.knownTypeRules.IsKnownType(typeToCreateInstanceFor) || typeToCreateInstanceFor.IsEnum))
            {
                // Known types and enums get generated values. For an ItemSink whose resolution
                // reports stored, the result is 1 when not nullable and 0 when nullable; otherwise
                // the value comes from its underlying type.
                return typeToCreateInstanceFor is ItemSink sink ? sink.Resolution.GetIsStored() ? (!nullable ? 1 : 0) : this.enumService.GenerateValue(sink.UnderlyingType, nullable) : this.enumService.GenerateValue(typeToCreateInstanceFor, nullable);
            }

            // From here on, a nullable request for any type that is not known returns null, so
            // only non-nullable requests build collections, arrays or objects.
            if (nullable) 
            {
                return default;
            }

            if (TypeExtensions.IsGenericCollection(type))
            {
                var itemType = type.GetGenericArguments().First();
                // Any generic collection type is satisfied with an empty List<T> of its first type
                // argument, which works for interfaces such as IEnumerable<T>.
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            }

            var arrayType = type.IsArray ? type.GetElementType() : null;

            if (arrayType != null)
            {
                // Arrays are returned empty: an int[] request yields a zero-length int[].
                return Array.CreateInstance(arrayType, 0);
            }

            if (type.IsGenericType)
            {
                // Both IDictionary<,> and Dictionary<,> are satisfied with an empty Dictionary of
                // the same key and value types.
                if (type.GetGenericTypeDefinition() == typeof(IDictionary<,>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    var keyType = type.GetGenericArguments().First();
                    var valueType = type.GetGenericArguments().Skip(1).First();

                    return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                }
            }

            if (typeToCreateInstanceFor != null && this.InstanceCache.ContainsKey(typeToCreateInstanceFor))
            {
                return this.InstanceCache[typeToCreateInstanceFor];
            }

            // With no constructor parameters the type is created directly. Otherwise each
            // parameter is taken from the cache or resolved recursively as non-nullable.
            var parameters = this.instanceGeneratorConfigure.GetConstructorParameters(typeToCreateInstanceFor);

            if (!parameters.Any())
            {
                return this.CreateAndCacheInstance(typeToCreateInstanceFor, null);
            }

            var parameterInstances = new object[parameters.Length];

            for (var i = 0; i < parameters.Length; i++)
            {
                var parameterType = parameters[i].ParameterType;

                parameterInstances[i] = this.InstanceCache.ContainsKey(parameterType) ? this.InstanceCache[parameterType] : this.GetObject(parameterType, false);
            }

            return this.CreateAndCacheInstance(typeToCreateInstanceFor, parameterInstances);
        }

        public Dictionary<Type, object> InstanceCache => this._dictionary;

        /// <summary>
        /// 取得指定類型的子類型。
        /// </summary>
        /// <param name="type">要取得子類型的類型。</param>
        /// <returns>返回子類型。</returns>
        private static Type? FindImplementation(Type type)
        {
            try
            {
                // Scans every loaded assembly and takes the first concrete assignable type in
                // enumeration order. Any exception thrown while loading types ends the search with
                // null.
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(x => x.GetTypes())
                    .FirstOrDefault(x => !x.IsInterface && !x.IsAbstract && type.IsAssignableFrom(x));
            }
            catch
            {
                return null;
            }
        }

        private object CreateAndCacheInstance(Type type, object[] parameters)
        {
            var instance = instanceProvider.CreateInstance(type, parameters);
            // Dictionary.Add throws if the type already has a cache entry.
            this.InstanceCache.Add(type, instance);
            return instance;
        }
    }

    internal class NamespacePathBuilder : App.Extensions.ITypeNameResolver
    {
        private readonly ContextRegistration configuration;
        private readonly IStringNormalizer filePathService;

        public NamespacePathBuilder(ContextRegistration configuration, IStringNormalizer filePathService)
        {
            this.configuration = configuration;
            this.filePathService = filePathService;
        }

        /// <summary>
        /// Takes the namespace from the matching configured model type when there is one, applies
        /// the global regex replacements and then the rules whose predicate accepts the type or is
        /// null, and turns each dot-separated segment into a normalized path part.
        /// </summary>
        public string BuildPath(Type type)
        {
            // SingleOrDefault throws if more than one configured model is equivalent to the type.
            var configuredType = this.configuration.GetSchemaRoots()
                .SelectMany(x => x.Models)
                .ToList()
                .Select(x => x.Relationship)
                .SingleOrDefault(x => TypeExtensions.IsEquivalentTo(x, type));

            var path = (configuredType ?? type).Namespace ?? string.Empty;

            path = this.configuration.NamespaceReplacements
                .Aggregate(path, (current, replacement) => Regex.Replace(current, replacement.GetName(), replacement.GetAlias()));

            path = this.configuration.NamingRules
                .Where(rule => rule.TypePredicate == null || rule.TypePredicate.Invoke(type))
                .SelectMany(rule => rule.NamespaceRules)
                .Aggregate(path, (current, replacement) => Regex.Replace(current, replacement.GetName(), replacement.GetAlias()));

            // Empty segments are dropped, so "A..B" gives two segments and an empty namespace
            // gives "/".
            var segments = path?.Split('.').Where(x => !string.IsNullOrEmpty(x)).ToList();

            var builder = new StringBuilder();
            builder.Append('/');
            segments?.ForEach(segment => builder.Append($"{this.filePathService.Normalize(segment, false)}/"));
            // The result always starts with '/' and, when there are segments, ends with '/'. For
            // example, namespace "X.Y" becomes "/" + normalized "X" + "/" + normalized "Y" + "/".
            return builder.ToString();
        }
    }

    /// <summary>
    /// 結束實體去構造器類，實現了 <see cref="IProcessExitNotifier"/> 介面。
    /// </summary>
    internal class ProcessExitNotifier : IProcessExitNotifier
    {
        private EventHandler? _exit;

        /// <summary>
        /// 初始化。
        /// </summary>
        public void Subscribe()
        {
            // Each call adds another handler, so calling Subscribe twice raises Exited twice on
            // exit.
            AppDomain.CurrentDomain.ProcessExit += this.ProcessExit;
        }

        private void ProcessExit(object sender, EventArgs e)
        {
            // Subscribers receive this notifier as sender, not the original sender of the exit
            // event.
            this._exit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 完結事件。
        /// </summary>
        public event EventHandler Exited
        {
            add => this._exit += value;
            remove => this._exit -= value;
        }
    }

    internal class ColumnProvider : IEntrySource
    {
        private readonly ITypeDescriptorProvider typeDescriptorProvider;
        private readonly IInterfaceSource typeExtractor;
        private readonly App.Extensions.ITypeNameResolver pathResolver;
        private readonly IStringNormalizer filePahtService;
        private readonly ITypeNamer typeNameService;
        private List<ProjectedType>? types;

        /// <summary>
        /// Null means the list has not been built yet or was cleared.
        /// </summary>
        private List<ProjectedType>? Types
        {
            get => types;
            set => types = value;
        }

        public ColumnProvider(ITypeDescriptorProvider typeDescriptorProvider, IInterfaceSource typeExtractor, App.Extensions.ITypeNameResolver pathResolver, IStringNormalizer filePahtService, ITypeNamer typeNameService)
        {
            this.typeDescriptorProvider = typeDescriptorProvider;
            this.typeExtractor = typeExtractor;
            this.pathResolver = pathResolver;
            this.filePahtService = filePahtService;
            this.typeNameService = typeNameService;
        }

        /// <summary>
        /// 取得類型封裝器列表。
        /// </summary>
        /// <returns>返回類型封裝器列表。</returns>
        public List<ProjectedType> GetColumns() => this.Types ??= this.GetTypeWrappers().ToList();

        private IEnumerable<ProjectedType> GetTypeWrappers()
        {
            // The resolved types are copied first, so the wrappers reflect the registered set at
            // the moment of the first enumeration.
            foreach (var type in this.typeExtractor.ResolvedTypes.ToList())
            {
                var alias = this.typeDescriptorProvider.ResolveNode(type)?.GetFullName();

                // Each wrapper takes the configured full name when it is non-empty and otherwise
                // the normalized convention name, together with the built path and the generic
                // display suffix.
                yield return new ProjectedType(
                    type,
                    string.IsNullOrEmpty(alias) ? this.filePahtService.Normalize(this.typeNameService.GetName(type)) : alias,
                    this.pathResolver.BuildPath(type),
                    this.GetDisplayValue(type));
            }
        }

        /// <summary>
        /// Example: a type with generic arguments int and string yields "-" + normalized "Int32" +
        /// "-" + normalized "String"; non-generic types yield an empty string.
        /// </summary>
        private string GetDisplayValue(Type type)
        {
            if (type.IsGenericType)
            {
                var unionTypes = type.GetGenericArguments().Select(this.GetFileName).ToArray();
                return unionTypes.Any() ? "-" + string.Join("-", unionTypes) : string.Empty;
            }

            return string.Empty;
        }

        private string GetFileName(Type x)
        {
            return this.filePahtService.Normalize(x.Name);
        }

        /// <summary>
        /// 重置。
        /// </summary>
        public void ClearColumns()
        {
            // Clearing forces the next GetColumns call to rebuild the list from the current
            // resolved types.
            this.Types = null;
        }
    }
}
