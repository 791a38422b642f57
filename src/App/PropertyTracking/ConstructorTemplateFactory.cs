/*
 * Builds a ConstructorTemplateData for a type by combining a parameter list, a base-call section
 * and assignment text from separate builders. It unwraps ItemSink, asks the lookup for constructor
 * parameters, and returns null when there are none or the type is an interface. Types returned by
 * the parameter-list and base-call builders are collected into an ItemSetBase whose name becomes
 * the generated constructor text. The property registry is shared state that each call resets
 * first.
 */
using System;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class ConstructorTemplateFactory : IConstructorTemplateFactory
    {
        private readonly PropertyRegistryBase constructorProvider;
        private readonly IParameterListBuilder fromPropertyParameters;
        private readonly IConstructorBodyBuilder preMadeConstructorParameters;
        private readonly DocumentationProvider postMadeConstructorParameters;
        private readonly IConstructorLookup constructorContextProvider;
        private readonly ConstructorModelBuilder reacConstructorContext;

        public ConstructorTemplateFactory(PropertyRegistryBase constructorProvider,
                                          IParameterListBuilder fromPropertyParameters,
                                          IConstructorBodyBuilder preMadeConstructorParameters,
                                          DocumentationProvider postMadeConstructorParameters,
                                          IConstructorLookup constructorContextProvider,
                                          ConstructorModelBuilder reacConstructorContext)
        {
            this.constructorProvider = constructorProvider;
            this.fromPropertyParameters = fromPropertyParameters;
            this.preMadeConstructorParameters = preMadeConstructorParameters;
            this.postMadeConstructorParameters = postMadeConstructorParameters;
            this.constructorContextProvider = constructorContextProvider;
            this.reacConstructorContext = reacConstructorContext;
        }

        public ConstructorTemplateData? CreateTemplate(Type type)
        {
            // Clear runs first on every call. Properties is read from the same provider
            // when the result is assembled.
            constructorProvider.Clear();
            var typeTheAware = type as ItemSink;
            // An ItemSink is replaced by its UnderlyingType, so every builder below sees the wrapped
            // type.
            var cleanedType = typeTheAware is not null ? typeTheAware.UnderlyingType : type;

            var parameterInfos = constructorContextProvider.GetConstructorParameters(cleanedType);

            var interfaceImports = new ItemSetBase();
            interfaceImports.SetTypes(new System.Collections.Generic.List<Type>());
            // Clear has already run when this returns null, so the registry is left empty after a
            // rejected type.
            if (!parameterInfos.Any() || cleanedType.IsInterface)
            {
                return null;
            }

            var constructor = new System.Text.StringBuilder();

            // Item1 is the text placed between the parentheses and Item2 the types it needs, which
            // are gathered into the imports.
            var constructorWitArguments = fromPropertyParameters.Build(cleanedType);

            constructor.Append(constructorWitArguments.Item1);

            interfaceImports.GetTypes().AddRange(constructorWitArguments.Item2);

            var constructorspresetData = preMadeConstructorParameters.BuildSuperCall(cleanedType);
            var constructorspostData = postMadeConstructorParameters.GenerateAssignments(cleanedType);

            // Only the base-call result adds types; the assignment text contributes none.
            interfaceImports.GetTypes().AddRange(constructorspresetData.Item2);

            // A non-empty section becomes newline, carriage return, two spaces, the text and a
            // newline; an empty one adds nothing at all.
            var presetPart = !string.IsNullOrEmpty(constructorspresetData.Item1)
                ? $"\n\r  {constructorspresetData.Item1}\n"
                : string.Empty;

            var postPart = !string.IsNullOrEmpty(constructorspostData)
                ? $"\n\r  {constructorspostData}\n"
                : string.Empty;

            // The pieces are plain strings, not interpolated, so the brace pairs go in as written:
            // parameters "a: A" with no sections give "constructor(a: A) {{ }}".
            var toBe =
                $"constructor({constructor})" +
                " {{" + presetPart + postPart +
                " }}";

            interfaceImports.SetName(toBe);
            // With no model builder the null-conditional call leaves the context null instead of
            // throwing.
            var constructorContext = reacConstructorContext?.BuildConstructorModel(cleanedType);

            var getName = parameterInfos;
            var item2 = interfaceImports;
            // Read only after all builders have run, so anything registered in the provider during
            // this call is included.
            var item3 = constructorProvider.Properties;
            var item4 = constructorContext;
            var constructorTemplateData = new ConstructorTemplateData(
                                            getName,
                                            item2,
                                            item3,
                                            item4);

            return constructorTemplateData;
        }
    }
}
