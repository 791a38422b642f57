/*
 * Builds React TypeScript client generators from an OpenAPI source. Setup and SetupDebug follow
 * the same steps: run the caller's fluent options once to fill ApiSettings and
 * OperationFilterSettings, force strict filtering, load the source into an ItemGroupingModule, and
 * then create a build bound to destinationPath or a session that returns text. ConfigureOptions
 * runs when the build applies its options. It adds naming rules and then replays the caller's
 * options on that options object, so a non-null optionsAction is invoked twice.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using EvteNia.Core;
using EvteNia.Core.Options;
using EvteNia.Core.Options.Fluent;
using EvteNia.TypeScript.OpenApi.React;
using EvteNia.TypeScript.OpenApi.React.Options;
using EvteNia.TypeScript.OpenApi.React.Options.Fluent;
using Annotations;
using ApiClientGeneration;
using App.Codegen;
using App.Extensions;
using App.Files;
using App.OpenApi.Models;
using OpenApiReact;

namespace EvteNia.TypeScript.OpenApi.React
{
    [PublicAPI]
    public static class OpenApiReactGeneration
    {
        public static IOpenApiReactGenerator Setup(
            string openApiSource,
            string destinationPath,
            [InstantHandle] Action<IOpenApiReactFluentOptions>? optionsAction = null)
        {
            var apiSettings = new ApiSettings();
            var filterSettings = new OperationFilterSettings();

            if (optionsAction != null)
            {
                IOptions? capturedOptions = null;
                // The extra session is used only so the callback can store an IOptions instance
                // for this first pass; the caller's action then writes into apiSettings and
                // filterSettings before Load receives them.
                ServiceCollectionExtensions.CreateSession(DocumentFactory.CreateDocument(), options => capturedOptions = options, null);
                var fluentOptions = new OpenApiReactOptions(capturedOptions, apiSettings, filterSettings);
                optionsAction(fluentOptions);
            }
            
            // The lambda captures the same settings objects, so the second run of optionsAction
            // writes into them again.
            Action<IOptions> configureOptions = options => ConfigureOptions(optionsAction, options, apiSettings, filterSettings);
            
            var module = new ItemGroupingModule();
            // IsStrict is set after the caller's options have run, so it replaces any value they
            // gave it.
            filterSettings.IsStrict = true;
            module.Load(openApiSource, apiSettings, filterSettings);

            return new ReactGeneratorAdapter(ServiceCollectionExtensions.CreateBuild(module.GetStore(), destinationPath,
                configureOptions, provider => ServiceRegistrar.Register(provider)));
        }

        [ContractAnnotation("=>notnull")]
        [PublicAPI]
        internal static BuildSession SetupDebug(
            string openApiSource,
            [InstantHandle] Action<IOpenApiReactFluentOptions>? optionsAction = null)
        {
            var apiSettings = new ApiSettings();
            var filterSettings = new OperationFilterSettings();

            if (optionsAction != null)
            {
                IOptions? capturedOptions = null;
                ServiceCollectionExtensions.CreateSession(DocumentFactory.CreateDocument(), options => capturedOptions = options, null);
                var fluentOptions = new OpenApiReactOptions(capturedOptions, apiSettings, filterSettings);
                optionsAction(fluentOptions);
            }
            
            Action<IOptions> configureOptions = options => ConfigureOptions(optionsAction, options, apiSettings, filterSettings);
            
            var module = new ItemGroupingModule();
            filterSettings.IsStrict = true;
            module.Load(openApiSource, apiSettings, filterSettings);
            
            return new SourceTextGenerator(ServiceCollectionExtensions.CreateSession(module.GetStore(), 
                configureOptions, provider => ServiceRegistrar.Register(provider)));
        }

        private static void ConfigureOptions(Action<IOpenApiReactFluentOptions>? optionsAction, IOptions options,
            ApiSettings apiSettings,
            OperationFilterSettings filterSettings)
        {
            // Types whose names end in Api or Service go under /api/ and all others go under
            // /types/; for example, UserApi goes to /api/ and User goes to /types/.
            options.WithNaming(builder => builder.Paths(context => context.TypeName.EndsWith("Api") || context.TypeName.EndsWith("Service")
                ? "/api/"
                : "/types/"));
            
            options.WithNaming(builder => builder.FileNames(context =>
            {
                // A name whose last hyphen-separated part is exactly "api" has that part replaced
                // by a .api suffix, so user-profile-api becomes user-profile.api. A bare "api" has
                // no hyphen, which gives -1 and the result default.api.
                if (context.FileName.Split('-').Last().Equals("api"))
                {
                    var lastHyphen = context.FileName.LastIndexOf('-');
                    return (lastHyphen >= 0 ? context.FileName.Substring(0, lastHyphen) : "default") + ".api";
                }
                return context.FileName;
            }));

            // The caller's options are applied after these default naming rules.
            if (optionsAction != null)
            {
                var fluentOptions = new OpenApiReactOptions(options, apiSettings, filterSettings);
                optionsAction(fluentOptions);
            }
        }
    }
}
