/*
 * Extension methods that set up TypeScript generation from OpenAPI definitions, assemblies, a list
 * of types or a source directory, each overload taking its input as the `this` argument. Every
 * overload fills a new HostContext with its sources and a RuntimeKind tag. When a destination is
 * given, it also sets an output directory and the DefaultValue.ModulePerPath tag. It then hands a
 * FluentOptions built over that context to the caller's optionsAction. Next it builds a
 * ServiceProvider in a fixed order: caller registrations, then the context as ContextRegistration,
 * then ServiceBootstrapper.RegisterServices. Finally it wraps the context and provider in a job
 * object whose type depends on the overload.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using EvteNia.Core.Options.Fluent;
using SimpleServiceProvider;
using App.Extensions;
using App.Files;
using App.PropertyTracking;
using App.CodegenRules;
using Builders;


namespace Annotations
{
    internal static class HostFactory
    {
        /// <summary>
        /// Takes a single definition and a destination directory. The definition is turned into a
        /// schema root through ToSchemaRoot, so either a container or a root itself is accepted.
        /// Returns an ExecuteJob typed as BuildResult.
        /// </summary>
        public static BuildResult ToTypeScriptWebOpenApiReact(
            this IDefinitionBase openApiUrl,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(new List<ISchemaRoot>() { openApiUrl.ToSchemaRoot() });
            // The destination loses at most one trailing separator before becoming a
            // DirectoryInfo, so on Windows "out\" becomes "out".
            defaultOptionsInfo.OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix());

            // ModulePerPath is added only by overloads that receive a destination directory. The
            // overloads without one leave it out.
            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.OpenApiWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            // Runs after the default metadata has been added, so the caller's options see and can
            // act on those defaults.
            optionsAction?.Invoke(options);

            // The provider is created only after optionsAction has run, so the context registered
            // below already carries the caller's option changes.
            var serviceProvider = new ServiceProvider();
            // Caller registrations go in before the context and the bootstrapper's services.
            // Whether the later additions replace them depends on ServiceProvider.
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ExecuteJob(defaultOptionsInfo, serviceProvider);
        }
        /// <summary>
        /// Same setup as the destination overload, but OutputDirectory stays unset and
        /// ModulePerPath is not added. Returns a ResultJob typed as BuildSession.
        /// </summary>
        public static BuildSession ToTypeScriptWebOpenApiReact(
            this IDefinitionBase openApiUrl,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(new List<ISchemaRoot>() { openApiUrl.ToSchemaRoot() });

            defaultOptionsInfo.AddMetaData(RuntimeKind.OpenApiWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ResultJob(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// Multi-definition form of the destination overload. All definitions become sources of one
        /// shared context rather than separate jobs.
        /// </summary>
        public static BuildResult ToTypeScriptWebOpenApiReact(
            this IEnumerable<IDefinitionBase> openApiUrls,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            // Select is lazy, so ToSchemaRoot runs for each definition only when ToList is called
            // on the next lines. A null openApiUrls throws ArgumentNullException here, unlike the
            // assembly-list overloads, which fall back to an empty list.
            var urltemp = openApiUrls.Select(c => c.ToSchemaRoot());
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(urltemp.ToList());
            defaultOptionsInfo.OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix());

            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.OpenApiWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ExecuteJob(defaultOptionsInfo, serviceProvider);
        }
        /// <summary>
        /// Multi-definition form without a destination, returning a ResultJob.
        /// </summary>
        public static BuildSession ToTypeScriptWebOpenApiReact(
            this IEnumerable<IDefinitionBase> openApiUrls,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var urltemp = openApiUrls.Select(c => c.ToSchemaRoot());
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(urltemp.ToList());

            defaultOptionsInfo.AddMetaData(RuntimeKind.OpenApiWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ResultJob(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// Assembly input is tagged RuntimeKind.AttributesWithTypes instead of OpenApiWithTypes.
        /// The assembly is stored as a one-element source list.
        /// </summary>
        public static BuildResult ToTypeScriptWebOpenApiReact(
            this Assembly assembly,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(new List<Assembly>() { assembly });
            defaultOptionsInfo.OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix());

            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.AttributesWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ExecuteJob(defaultOptionsInfo, serviceProvider);
        }
        /// <summary>
        /// Assembly form without a destination. It returns a ResultJob with no OutputDirectory and
        /// no ModulePerPath.
        /// </summary>
        public static BuildSession ToTypeScriptWebOpenApiReact(
            this Assembly assembly,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(new List<Assembly>() { assembly });

            defaultOptionsInfo.AddMetaData(RuntimeKind.AttributesWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ResultJob(defaultOptionsInfo, serviceProvider);
        }

        public static BuildResult ToTypeScriptWebOpenApiReact(
            this IEnumerable<Assembly> assemblies,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            // A null assemblies argument yields an empty source list instead of an exception, so
            // the job is created with no sources.
            defaultOptionsInfo.AddSources(assemblies?.ToList() ?? new List<Assembly>());
            defaultOptionsInfo.OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix());

            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.AttributesWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ExecuteJob(defaultOptionsInfo, serviceProvider);
        }
        /// <summary>
        /// Assembly-list form without a destination, with the same null fallback as the destination
        /// version.
        /// </summary>
        public static BuildSession ToTypeScriptWebOpenApiReact(
            this IEnumerable<Assembly> assemblies,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext();
            defaultOptionsInfo.AddSources(assemblies?.ToList() ?? new List<Assembly>());

            defaultOptionsInfo.AddMetaData(RuntimeKind.AttributesWithTypes);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ResultJob(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// A source directory path is the input, tagged RuntimeKind.FromSource. It returns a
        /// DelayedJob typed as DirectoryHost rather than an ExecuteJob.
        /// </summary>
        public static DirectoryHost ToTypeScriptWebOpenApiReact(
            this string sourceDirectory,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            // SourceDirectory is stored exactly as passed. Only the destination goes through
            // DestinationDirectoryFix, so a trailing separator on the source path is kept.
            var defaultOptionsInfo = new HostContext() { SourceDirectory = sourceDirectory, OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix()) };

            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.FromSource);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new DelayedJob(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// Source-directory form without a destination. It returns a CommandHost typed as
        /// ICommandRunner, and its context has no OutputDirectory and no ModulePerPath.
        /// </summary>
        public static ICommandRunner ToTypeScriptWebOpenApiReact(
            this string sourceDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext() { SourceDirectory = sourceDirectory };

            defaultOptionsInfo.AddMetaData(RuntimeKind.FromSource);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new CommandHost(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// Explicit types go into IncludedTypes rather than the source list and are tagged
        /// RuntimeKind.TypesWithOpenApi.
        /// </summary>
        public static BuildResult ToTypeScriptWebOpenApiReact(
            this IEnumerable<Type> types,
            string destinationDirectory,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            // ToList takes a snapshot of the sequence at this moment; a null types argument throws
            // ArgumentNullException here.
            var defaultOptionsInfo = new HostContext() { IncludedTypes = types.ToList(), OutputDirectory = new DirectoryInfo(destinationDirectory.DestinationDirectoryFix()) };

            defaultOptionsInfo.AddMetaData(DefaultValue.ModulePerPath);
            defaultOptionsInfo.AddMetaData(RuntimeKind.TypesWithOpenApi);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ExecuteJob(defaultOptionsInfo, serviceProvider);
        }
        /// <summary>
        /// Type-list form without a destination, returning a ResultJob.
        /// </summary>
        public static BuildSession ToTypeScriptWebOpenApiReact(
            this IEnumerable<Type> types,
            Action<IOptions>? optionsAction = null,
            Action<ServiceProvider>? configureLanguageServices = null)
        {
            var defaultOptionsInfo = new HostContext() { IncludedTypes = types.ToList() };

            defaultOptionsInfo.AddMetaData(RuntimeKind.TypesWithOpenApi);
            var options = new FluentOptions(defaultOptionsInfo);

            optionsAction?.Invoke(options);

            var serviceProvider = new ServiceProvider();
            configureLanguageServices?.Invoke(serviceProvider);
            serviceProvider.Add<ContextRegistration>(defaultOptionsInfo);
            ServiceBootstrapper.RegisterServices(serviceProvider);
            return new ResultJob(defaultOptionsInfo, serviceProvider);
        }

        /// <summary>
        /// Removes a single trailing Path.DirectorySeparatorChar and nothing more. For example,
        /// "build\\" on Windows becomes "build\" after one pass. A trailing
        /// AltDirectorySeparatorChar is left in place, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        private static string DestinationDirectoryFix(this string s)
        {
            if (s.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return s.Substring(0, s.Length - 1);
            else return s;
        }
        /// <summary>
        /// Returns the root held by a container, or the argument itself when it is already a root.
        /// Input that is neither throws InvalidCastException at the cast, while null fails the
        /// pattern test and is returned as null.
        /// </summary>
        private static ISchemaRoot ToSchemaRoot(this IDefinitionBase op)
        {
            if (op is ISchemaContainer openApiUrl)
               return openApiUrl.GetSchemaRoot();
            return (ISchemaRoot)op;
        }
    }
}
