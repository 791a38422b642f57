/*
 * Entry points that start TypeScript generation through HostFactory.ToTypeScriptWebOpenApiReact,
 * with one overload per input kind: a single definition, definition sequences, assemblies, types
 * or strings. Each overload wraps the caller's configureServices in a callback that first calls
 * RegisterDefaultServices and then the caller's action, so the default writers and formatters are
 * registered before any custom ones. Overloads with the extra string s return a BuildResult and
 * those without it a BuildSession, except the string-only overloads, which return DirectoryHost or
 * ICommandRunner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Annotations;

using App.Extensions;

using App.Files;

using App.OpenApi.Filters;

using App.PropertyTracking;

using Builders;

using SimpleServiceProvider;

namespace App.OpenApi.Models;

internal static class ServiceCollectionExtensions
{
    /// <summary>
    /// The TypeDefinition is passed as IDefinitionBase to select the single-definition HostFactory
    /// overload.
    /// </summary>
    public static BuildResult CreateBuild(TypeDefinition a, string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact((IDefinitionBase)a, s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildSession CreateSession(TypeDefinition a, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact((IDefinitionBase)a, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });


    /// <summary>
    /// Cast only upcasts each TypeDefinition to IDefinitionBase and is lazy, so the sequence is
    /// read when HostFactory enumerates it.
    /// </summary>
    public static BuildResult Generate(IEnumerable<TypeDefinition> a, string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a.Cast<IDefinitionBase>(), s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildSession Generate(IEnumerable<TypeDefinition> a, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a.Cast<IDefinitionBase>(), optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });


    public static BuildResult Generate(Assembly a, string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildSession Generate(Assembly a, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });


    public static BuildResult Generate(IEnumerable<Assembly> a, string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildSession Generate(IEnumerable<Assembly> a, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });


    /// <summary>
    /// Two strings select the overload returning DirectoryHost, while a single string selects the
    /// ICommandRunner overload below.
    /// </summary>
    public static DirectoryHost Generate(string s1, string s2, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(s1, s2, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static ICommandRunner Generate(string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildResult Generate(IEnumerable<Type> a, string s, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, s, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    public static BuildSession Generate(IEnumerable<Type> a, Action<EvteNia.Core.Options.Fluent.IOptions>? optionsAction = null, Action<ServiceProvider>? configureServices = null) => HostFactory.ToTypeScriptWebOpenApiReact(a, optionsAction, (ServiceProvider sp) => { RegisterDefaultServices(sp); configureServices?.Invoke(sp); });

    /// <summary>
    /// Maps thirteen service keys to their TypeScript implementations, such as
    /// TypeScriptConstructorWriter for IConstructorWriter. Runs before the caller's
    /// configureServices, so custom registrations are added afterward. Whether a later Add for the
    /// same key replaces these depends on ServiceProvider.
    /// </summary>
    public static void RegisterDefaultServices(ServiceProvider a)
    {
        a.Add<IKnownTypeRules, KnownTypeRules>();
        a.Add<IImportFormatter, TypeScriptImportWriter>();
        a.Add<IConstructorWriter, TypeScriptConstructorWriter>();
        a.Add<IExtensionProvider, ExtensionProvider>();
        a.Add<IDeclarationFormatter, TypeScriptDeclarationWriter>();
        a.Add<IConstructorFormatter, TypeScriptMethodWriter>();
        a.Add<INameResolver, NameResolver>();
        a.Add<IImportNameResolver, EmptyNameResolver>();
        // FormatterBase, DocFormatterBase and TextSink are base classes, registered as keys the
        // same way as the interfaces.
        a.Add<FormatterBase, CodeFormatter>();
        a.Add<DocFormatterBase, CommentFormatter>();
        a.Add<TextSink, TypeScriptNamingConvention>();
        // Fully qualified to pick the TypeNameFormatter in App.OpenApi.Filters.
        a.Add<ITypeNamer, App.OpenApi.Filters.TypeNameFormatter>();
        a.Add<INamingService, NamingService>();
    }
}
