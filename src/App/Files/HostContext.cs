/*
 * Stores the settings for a generation run as plain fields. They are reachable through Get and Set
 * method pairs and again through the properties and Add methods that serve ContextRegistration,
 * which read and write the same fields. A write through one path is seen through the other:
 * SetStrict(true) makes CleanDestination return true, and AddSources with assemblies extends the
 * list GetAssemblies returns. List fields start as empty lists. Getters and list properties hand
 * out the live list, Set methods replace the reference, and Add methods append to it. The nullable
 * auto-properties share no field with any other member and start null.
 */
using Annotations;
using App.Extensions;
using App.PropertyTracking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace App.Files
{
    internal class HostContext : ContextRegistration
    {
        /// <summary>
        /// Written by SetHost and by AddMetaData(RuntimeKind), and read by GetHost and
        /// GetInputSource. Whichever write came last is what both readers return.
        /// </summary>
        private InputSource host;

        /// <summary>
        /// Backs IsEnabled, SetEnabled and the Verbose property, and starts false.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Backs GetContext, SetContext and InterfaceGeneration. Nothing in this class assigns it,
        /// so it holds its default until one of those setters runs.
        /// </summary>
        private GenerationSettings context;

        /// <summary>
        /// Backs IsStrict, SetStrict and CleanDestination, and starts false.
        /// </summary>
        private bool strict;

        /// <summary>
        /// SetBuilder, AddMetaData(DefaultValue) and GenerationDefault all overwrite this one
        /// value, so the last of them to run wins.
        /// </summary>
        private DefaultValue builder;

        /// <summary>
        /// Backs IsCaseSensitive, SetCaseSensitive and UnifiedDependencies.
        /// </summary>
        private bool caseSensitive;

        /// <summary>
        /// Backs GetNamingStrategy, SetNamingStrategy and GenerationMode.
        /// </summary>
        private GenerationOption namingStrategy;

        /// <summary>
        /// Returned by both GetPlugins and GetSchemaRoots, and appended to by
        /// AddSources(List&lt;ISchemaRoot&gt;). After SetPlugins replaces it, lists fetched earlier
        /// no longer track this field.
        /// </summary>
        private List<ISchemaRoot> plugins = new List<ISchemaRoot>();

        /// <summary>
        /// Readonly and with no setter, so this one list instance lasts as long as the object.
        /// GetExcludedNames and ExcludedTypeNames both return it, and it can only be changed by
        /// mutating that list.
        /// </summary>
        private readonly List<string> excludedNames = new List<string>();

        /// <summary>
        /// Read through GetRules and NamingRules, and replaced by SetRules.
        /// </summary>
        private List<TypeRule> rules = new List<TypeRule>();

        /// <summary>
        /// Read through GetFilters and DynamicTemplates.
        /// </summary>
        private List<TypeConvention> filters = new List<TypeConvention>();

        /// <summary>
        /// Read through GetIgnoredTypes and ExcludedTypes. Unlike IncludedTypes, it is never null
        /// unless SetIgnoredTypes is given null.
        /// </summary>
        private List<Type> ignoredTypes = new List<Type>();

        /// <summary>
        /// Despite the field name, ContextRegistration sees this list as CleanDirectories.
        /// </summary>
        private List<string> includedNames = new List<string>();

        /// <summary>
        /// Extended by AddSources(List&lt;Assembly&gt;), whose AddRange keeps duplicates and throws
        /// ArgumentNullException for a null list.
        /// </summary>
        private List<Assembly> assemblies = new List<Assembly>();

        /// <summary>
        /// Exposed as MatchNamespaces, while skipPrefixes below is exposed as MatchTypeNames. Both
        /// hold NamedEntry values.
        /// </summary>
        private List<NamedEntry> prefixes = new List<NamedEntry>();

        /// <summary>
        /// Exposed to ContextRegistration as NamespaceReplacements.
        /// </summary>
        private List<RegexReplacement> mappings = new List<RegexReplacement>();

        private List<NamedEntry> skipPrefixes = new List<NamedEntry>();

        /// <summary>
        /// Reached only through GetReplacements and SetReplacements. The name replacements
        /// ContextRegistration reads come from overrides, not from this list.
        /// </summary>
        private List<RegexReplacement> replacements = new List<RegexReplacement>();

        /// <summary>
        /// Returned both by GetOverrides and by GetNameReplacements.
        /// </summary>
        private List<RegexReplacement> overrides = new List<RegexReplacement>();

        /// <summary>
        /// Exposed as MatchTypePredicates. It is separate from the single ShouldIncludeType and
        /// ShouldExcludeType delegates.
        /// </summary>
        private List<Func<Type, bool>> typeFilters = new List<Func<Type, bool>>();

        /// <summary>
        /// Exposed as PathTransformers. The three rule lists map crosswise: memberNameRules is
        /// FileNameTransformers and typeNameRules is TypeNameTransformers.
        /// </summary>
        private List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> nameRules = new List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>>();

        private List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> memberNameRules = new List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>>();

        private List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> typeNameRules = new List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>>();

        public InputSource GetHost()
        {
            return host;
        }

        public void SetHost(InputSource value)
        {
            host = value;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public List<ISchemaRoot> GetPlugins()
        {
            return plugins;
        }

        /// <summary>
        /// Swaps in the caller's list itself, without copying. Later AddSources calls then append
        /// to that caller-owned list.
        /// </summary>
        public void SetPlugins(List<ISchemaRoot> value)
        {
            plugins = value;
        }

        public List<string> GetExcludedNames()
        {
            return excludedNames;
        }

        /// <summary>
        /// ProgressHandler and the other nullable delegates are null until assigned, so callers must
        /// check before invoking them.
        /// </summary>
        public Action<CompletionArgs>? ProgressHandler { get; set; }

        public GenerationSettings GetContext()
        {
            return context;
        }

        public void SetContext(GenerationSettings value)
        {
            context = value;
        }

        public List<TypeRule> GetRules()
        {
            return rules;
        }

        public void SetRules(List<TypeRule> value)
        {
            rules = value;
        }

        public List<TypeConvention> GetFilters()
        {
            return filters;
        }

        public void SetFilters(List<TypeConvention> value)
        {
            filters = value;
        }

        public List<Type> GetIgnoredTypes()
        {
            return ignoredTypes;
        }

        public void SetIgnoredTypes(List<Type> value)
        {
            ignoredTypes = value;
        }

        public List<string> GetIncludedNames()
        {
            return includedNames;
        }

        public void SetIncludedNames(List<string> value)
        {
            includedNames = value;
        }

        public Func<Type, bool>? ShouldIncludeType { get; set; }

        public Func<Type, ConstructorInfo>? ConstructorSelector { get; set; }

        public string? SourceDirectory { get; set; }

        public DirectoryInfo? OutputDirectory { get; set; }

        public bool IsStrict()
        {
            return strict;
        }

        public void SetStrict(bool value)
        {
            strict = value;
        }

        public List<Assembly> GetAssemblies()
        {
            return assemblies;
        }

        public void SetAssemblies(List<Assembly> value)
        {
            assemblies = value;
        }

        public Func<Type, bool>? ShouldRenameType { get; set; }

        public Action<string>? MessageHandler { get; set; }

        public DefaultValue GetBuilder()
        {
            return builder;
        }

        public void SetBuilder(DefaultValue value)
        {
            builder = value;
        }

        /// <summary>
        /// Starts null rather than empty, unlike the list fields, so readers must handle null.
        /// </summary>
        public List<Type>? IncludedTypes { get; set; }

        public List<NamedEntry> GetPrefixes()
        {
            return prefixes;
        }

        public void SetPrefixes(List<NamedEntry> value)
        {
            prefixes = value;
        }

        public List<RegexReplacement> GetMappings()
        {
            return mappings;
        }

        public void SetMappings(List<RegexReplacement> value)
        {
            mappings = value;
        }

        public List<NamedEntry> GetSkipPrefixes()
        {
            return skipPrefixes;
        }

        public void SetSkipPrefixes(List<NamedEntry> value)
        {
            skipPrefixes = value;
        }

        public List<RegexReplacement> GetReplacements()
        {
            return replacements;
        }

        public void SetReplacements(List<RegexReplacement> value)
        {
            replacements = value;
        }

        public List<RegexReplacement> GetOverrides()
        {
            return overrides;
        }

        public void SetOverrides(List<RegexReplacement> value)
        {
            overrides = value;
        }

        public List<Func<Type, bool>> GetTypeFilters()
        {
            return typeFilters;
        }

        public void SetTypeFilters(List<Func<Type, bool>> value)
        {
            typeFilters = value;
        }

        public bool IsCaseSensitive()
        {
            return caseSensitive;
        }

        public void SetCaseSensitive(bool value)
        {
            caseSensitive = value;
        }

        public Func<Type, bool>? ShouldExcludeType { get; set; }

        public GenerationOption GetNamingStrategy()
        {
            return namingStrategy;
        }

        public void SetNamingStrategy(GenerationOption value)
        {
            namingStrategy = value;
        }

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> GetNameRules()
        {
            return nameRules;
        }

        public void SetNameRules(List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> value)
        {
            nameRules = value;
        }

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> GetMemberNameRules()
        {
            return memberNameRules;
        }

        public void SetMemberNameRules(List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> value)
        {
            memberNameRules = value;
        }

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> GetTypeNameRules()
        {
            return typeNameRules;
        }

        public void SetTypeNameRules(List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> value)
        {
            typeNameRules = value;
        }

        // ContextRegistration reads each setting from the field that stores it.
        public InputSource GetInputSource() => host;

        /// <summary>
        /// Overwrites host, the same field SetHost writes and GetInputSource reads, by casting kind
        /// to InputSource. Nothing is accumulated.
        /// </summary>
        public void AddMetaData(RuntimeKind kind) => host = (InputSource)kind;

        public void AddMetaData(DefaultValue value) => builder = value;

        /// <summary>
        /// Appends rather than replaces. Calling it twice with the same list adds its entries
        /// twice, and the result is visible through GetPlugins.
        /// </summary>
        public void AddSources(List<ISchemaRoot> sources) => plugins.AddRange(sources);

        public void AddSources(List<Assembly> sources) => assemblies.AddRange(sources);

        public List<ISchemaRoot> GetSchemaRoots() => plugins;

        public bool Verbose { get => enabled; set => enabled = value; }

        public bool CleanDestination { get => strict; set => strict = value; }

        public bool UnifiedDependencies { get => caseSensitive; set => caseSensitive = value; }

        public GenerationSettings InterfaceGeneration { get => context; set => context = value; }

        public DefaultValue GenerationDefault { get => builder; set => builder = value; }

        public GenerationOption GenerationMode { get => namingStrategy; set => namingStrategy = value; }

        public List<string> ExcludedTypeNames => excludedNames;

        public List<string> CleanDirectories => includedNames;

        public List<TypeRule> NamingRules => rules;

        public List<TypeConvention> DynamicTemplates => filters;

        public List<Type> ExcludedTypes => ignoredTypes;

        public List<NamedEntry> MatchNamespaces => prefixes;

        public List<NamedEntry> MatchTypeNames => skipPrefixes;

        public List<RegexReplacement> NamespaceReplacements => mappings;

        /// <summary>
        /// Returns overrides, not the replacements list that GetReplacements returns.
        /// </summary>
        public List<RegexReplacement> GetNameReplacements() => overrides;

        public List<Func<Type, bool>> MatchTypePredicates => typeFilters;

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> TypeNameTransformers => typeNameRules;

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> PathTransformers => nameRules;

        public List<Func<EvteNia.Core.Options.Fluent.INamingContext, string>> FileNameTransformers => memberNameRules;
    }
}
