#nullable enable
using System;
using System.Collections.Generic;
using System.Reflection;
using Annotations;
using App.Extensions;
using App.Files;

namespace Builders
{
    /// <summary>
    /// Marker of every document that the builders write into (documents, nested groups, item lists).
    /// </summary>
    internal interface IDefinitionBase
    {
    }

    /// <summary>
    /// A reference to a type registered in a document. Metadata holds free-form flags such as
    /// IsTypeReference, IsUnionType and TypeName.
    /// </summary>
    internal interface ITypeReference
    {
        IDictionary<string, object> Metadata { get; set; }
    }

    /// <summary>The handles that the builders hand back through their out parameters.</summary>
    internal interface ClassDefinitionResult : ITypeReference { }
    internal interface EnumDefinitionResult : ITypeReference { }
    internal interface IRecordSource : ITypeReference { }
    internal interface IValueHolder : ITypeReference { }
    internal interface IVersioned : ITypeReference { }
    internal interface IDisplayable : ITypeReference { }
    internal interface ArrayReference : ITypeReference { }
    internal interface CodeTypeReference : ITypeReference { }
    internal interface IPropertyBag : ITypeReference { }

    /// <summary>
    /// Placeholders of a template: each name is bound to a type, a reference, an extension, a type
    /// name or a value factory.
    /// </summary>
    internal interface IValueWriter
    {
        IValueWriter AddPlaceholder(string placeholder, ITypeReference type);
        IValueWriter AddPlaceholder(string placeholder, ITypeReference type, Action<string> postResolutionCallback);
        IValueWriter AddPlaceholder(string placeholder, ExtensionResult templateType);
        IValueWriter AddPlaceholder(string placeholder, ExtensionResult templateType, Action<string> postResolutionCallback);
        IValueWriter AddPlaceholder(string placeholder, Type type);
        IValueWriter AddPlaceholder(string placeholder, Type type, Action<string> postResolutionCallback);
        IValueWriter AddPlaceholder(string placeholder, string typeName, params TypeDescriptor[] customFiles);
        IValueWriter AddPlaceholder(string placeholder, Func<string> valueFactory);
    }

    /// <summary>
    /// A comment: its text and the placeholders that the text refers to.
    /// </summary>
    internal interface CommentBuilder
    {
        CommentBuilder AddPlaceholder(string text);
        CommentBuilder AddPlaceholder(string placeholder, ITypeReference type);
        CommentBuilder AddPlaceholder(string placeholder, Type type);
        CommentBuilder AddPlaceholder(string placeholder, ExtensionResult templateType);
        CommentBuilder AddPlaceholder(string placeholder, string typeName, params TypeDescriptor[] customFiles);
        CommentBuilder AddPlaceholder(string placeholder, Func<string> valueFactory);
    }

    /// <summary>
    /// Dependencies, custom files and parts of a custom file: Add(string) adds a part (a raw line or
    /// block of code), AddDependency a module that is only loaded.
    /// </summary>
    internal interface IEmitArgs : IFilterSink<IEmitArgs>
    {
        IEmitArgs AddDependency(string name);
    }

    /// <summary>
    /// Decorators and template references of a property.
    /// </summary>
    internal interface IPropertyMetadata
    {
        IPropertyMetadata AddDecorator(string decorator);
        IPropertyMetadata AddTemplateRefs(string template, IEnumerable<Type> types);
        IPropertyMetadata AddTemplateRefs(string template, IEnumerable<ITypeReference> types);
    }

    /// <summary>
    /// Type arguments of a derived model.
    /// </summary>
    internal interface IArgumentBuilder
    {
        IArgumentBuilder Add(ITypeReference argument);
        IArgumentBuilder Add(Type type);
    }

    /// <summary>
    /// A name joined to the current path, or a scope value.
    /// </summary>
    internal interface IFluentBuilder<out T>
    {
        T WithTypeName(string typeName);
        T WithDefault(DefaultValue value);
    }

    internal interface IKeyBuilder : IFluentBuilder<IKeyBuilder>
    {
    }

    /// <summary>
    /// A custom type given by a template (such as "Record&lt;string, $type&gt;") and its placeholders.
    /// It is a Type so that it can stand wherever the engine expects one.
    /// </summary>
    internal class ExtensionResult : TypeDelegator, ITypeReference
    {
        private readonly Bundle bundle;

        public ExtensionResult(string template, List<ItemInfo>? placeholders)
            : base(typeof(object))
        {
            bundle = new Bundle(template, placeholders ?? new List<ItemInfo>());
        }

        public IDictionary<string, object> Metadata { get; set; } = new Dictionary<string, object>();

        public Bundle GetBundle() => bundle;

        public override string Name => bundle.GetName();

        public override string? FullName => bundle.GetName();

        public override string? Namespace => null;

        public override bool Equals(object? o) => ReferenceEquals(this, o);

        public override bool Equals(Type? o) => ReferenceEquals(this, o);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    }

    // The names under which the per-entry builders (BuilderBase and the *.Configure.cs components)
    // list the builder interfaces of BuilderInterfaces.cs: each stands for the interface it extends,
    // the one whose member BuilderBase implements (Configure for the delegates, Chain for a base
    // type, SetOption for a name, SetFlag for a flag). The option interfaces below gather them.
    internal interface ICommentable<T> : BuilderHost<T> { }
    internal interface IExtendable<T> : IChainBuilder<T> { }
    internal interface IDecoratable<T> : IFieldConfigurator<T> { }
    internal interface IExportable<T> : IFlagConfigurator<T> { }
    internal interface IDefaultValueHost<T> : IRelationConfigurator<T> { }
    internal interface INamedBuilder<T> : IStringOption<T> { }
    internal interface IImplementing<T> : ISchemaContextExtensions<T> { }
    internal interface IResponseFilterHost<T> : IParameterSource<T> { }
    internal interface IModelOptions<T> : IOptionsBuilder<T> { }
    internal interface ITypedMappingHost<T, TModel> : IGenericBuilder<T, TModel> { }
    internal interface IClassHost<T> : IBodyWriter<T> { }
    internal interface IWriterHost<T> : IBodySource<T> { }
    internal interface ICollectionHost<T, TModel> : IGenericBuilder<T, TModel> { }
    internal interface IValueHost<T> : IRelationConfigurator<T> { }
    internal interface IGenerics<T> : IChainBuilder<T> { }
    internal interface IExportOptions<T> : IFlagConfigurator<T> { }
    internal interface IDocOptions<T> : BuilderHost<T> { }
    internal interface INullableBuilder<T> : IFlagConfigurator<T> { }
    internal interface IStringKeyed<T> : IStringOption<T> { }
    internal interface IStringMatch<T> : IStringOption<T> { }
    internal interface ITypeKeyed<T> : IChainBuilder<T> { }
    internal interface ITypeMatch<T> : IChainBuilder<T> { }
    internal interface ITypeFilter<T> : IChainBuilder<T> { }
    internal interface IConditionSource<T> : IRelationConfigurator<T> { }
    internal interface IOptionsScope<T> : IBodyWriter<T> { }
    internal interface IPrefixSource<T> : IStringOption<T> { }
    internal interface ISuffixSource<T> : IStringOption<T> { }
    internal interface IAttributeSource<T> : IFieldConfigurator<T> { }
    internal interface ITemplateSource<T> : BuilderHost<T> { }
    internal interface IInheritanceSource<T> : IChainBuilder<T> { }
    internal interface IEnumKeyed<T, TEnum> : IGenericBuilder<T, TEnum> { }
    internal interface IEnumFilter<T, TEnum> : IGenericBuilder<T, TEnum> { }

    internal interface StringClassOptions : IModelOptions<StringClassOptions>, IWriterHost<StringClassOptions>, IGenerics<StringClassOptions>, INamedBuilder<StringClassOptions>, IParameterSource<StringClassOptions>, IBodySource<StringClassOptions>, IValueHost<StringClassOptions>, IExportOptions<StringClassOptions>, IDocOptions<StringClassOptions>, INullableBuilder<StringClassOptions>, IClassHost<StringClassOptions>, ICommentable<StringClassOptions>, IImplementing<StringClassOptions> { }
    internal interface ClassBuilder : IClassHost<ClassBuilder>, ICommentable<ClassBuilder>, IImplementing<ClassBuilder>, IDecoratable<ClassBuilder>, IExtendable<ClassBuilder>, IGenerics<ClassBuilder>, INamedBuilder<ClassBuilder>, IParameterSource<ClassBuilder>, IExportOptions<ClassBuilder>, IDocOptions<ClassBuilder>, INullableBuilder<ClassBuilder> { }
    internal interface ICollectionOptions<T> : ICollectionHost<ICollectionOptions<T>, T>, ICommentable<ICollectionOptions<T>>, ITypedMappingHost<ICollectionOptions<T>, T>, IDecoratable<ICollectionOptions<T>>, IExtendable<ICollectionOptions<T>>, IGenerics<ICollectionOptions<T>>, INamedBuilder<ICollectionOptions<T>>, IParameterSource<ICollectionOptions<T>>, IExportOptions<ICollectionOptions<T>>, IDocOptions<ICollectionOptions<T>>, INullableBuilder<ICollectionOptions<T>> { }
    internal interface TypeClassOptions : ITypeKeyed<TypeClassOptions>, ITypeMatch<TypeClassOptions>, ITypeFilter<TypeClassOptions>, IOptionsScope<TypeClassOptions>, IConditionSource<TypeClassOptions>, IParameterSource<TypeClassOptions> { }
    internal interface StringDocOptions : IStringKeyed<StringDocOptions>, IStringMatch<StringDocOptions>, IConditionSource<StringDocOptions>, IParameterSource<StringDocOptions>, IBodySource<StringDocOptions>, IPrefixSource<StringDocOptions>, ISuffixSource<StringDocOptions>, ITemplateSource<StringDocOptions>, IOptionsScope<StringDocOptions> { }
    internal interface TypeDocOptions : ITypeKeyed<TypeDocOptions>, ITypeMatch<TypeDocOptions>, ITypeFilter<TypeDocOptions>, IPrefixSource<TypeDocOptions>, ISuffixSource<TypeDocOptions>, IAttributeSource<TypeDocOptions>, ITemplateSource<TypeDocOptions>, IOptionsScope<TypeDocOptions>, IConditionSource<TypeDocOptions>, IParameterSource<TypeDocOptions> { }
    internal interface StringFileOptions : IStringKeyed<StringFileOptions>, IStringMatch<StringFileOptions>, IConditionSource<StringFileOptions>, IParameterSource<StringFileOptions>, IBodySource<StringFileOptions>, ISuffixSource<StringFileOptions> { }
    internal interface TypeFileOptions : ITypeKeyed<TypeFileOptions>, ITypeMatch<TypeFileOptions>, ITypeFilter<TypeFileOptions>, ISuffixSource<TypeFileOptions>, IOptionsScope<TypeFileOptions>, IConditionSource<TypeFileOptions>, IParameterSource<TypeFileOptions> { }
    internal interface StringModelOptions : IModelOptions<StringModelOptions>, IStringKeyed<StringModelOptions>, IStringMatch<StringModelOptions>, IConditionSource<StringModelOptions>, IParameterSource<StringModelOptions>, IBodySource<StringModelOptions>, IPrefixSource<StringModelOptions>, IInheritanceSource<StringModelOptions>, IOptionsScope<StringModelOptions> { }
    internal interface TypeModelOptions : ITypeKeyed<TypeModelOptions>, ITypeMatch<TypeModelOptions>, ITypeFilter<TypeModelOptions>, IPrefixSource<TypeModelOptions>, IOptionsScope<TypeModelOptions>, IConditionSource<TypeModelOptions>, IParameterSource<TypeModelOptions> { }
    internal interface EnumItemOptions<T> : IEnumKeyed<EnumItemOptions<T>, T>, ITypeMatch<EnumItemOptions<T>>, IEnumFilter<EnumItemOptions<T>, T>, IOptionsScope<EnumItemOptions<T>>, IConditionSource<EnumItemOptions<T>>, IParameterSource<EnumItemOptions<T>> { }
    internal interface EnumFileOptions<T> : IEnumKeyed<EnumFileOptions<T>, T>, ITypeMatch<EnumFileOptions<T>>, IEnumFilter<EnumFileOptions<T>, T>, IPrefixSource<EnumFileOptions<T>>, IOptionsScope<EnumFileOptions<T>>, IConditionSource<EnumFileOptions<T>>, IParameterSource<EnumFileOptions<T>> { }
    internal interface StringForeignKeyOptions : IStringKeyed<StringForeignKeyOptions>, IParameterSource<StringForeignKeyOptions> { }
    internal interface TypeForeignKeyOptions : ITypeKeyed<TypeForeignKeyOptions>, IParameterSource<TypeForeignKeyOptions> { }
    internal interface GenericForeignKeyOptions<T> : IEnumKeyed<GenericForeignKeyOptions<T>, T>, IParameterSource<GenericForeignKeyOptions<T>> { }
}

namespace App.OpenApi.Models
{
    using Builders;

    /// <summary>Options of an enumerable model registered by name.</summary>
    internal interface Endpoint : IStringKeyed<Endpoint>, IStringMatch<Endpoint>, IConditionSource<Endpoint>, IParameterSource<Endpoint>, IBodySource<Endpoint>, IOptionsScope<Endpoint>, ISchemaContextExtensions<Endpoint> { }

    /// <summary>Options of a custom file: its location, its key and its parts.</summary>
    internal interface ExtractedItem : IHeaderBuilder<ExtractedItem>, ISubscribable<ExtractedItem>, IServiceScope<ExtractedItem> { }
}

namespace App.OpenApi.Filters
{
    using Builders;

    /// <summary>A registered interface model that a class can implement.</summary>
    internal interface IImplementation : ITypeReference { }

    /// <summary>The document as a whole: every builder returns the document itself.</summary>
    internal interface TypeDefinition : IDefinitionBase, INamedTypeBuilder<TypeDefinition>, IClassRegistrar<TypeDefinition>, GenericHost<TypeDefinition>, IObjectTypeBuilder<TypeDefinition>, IFileBuilder<TypeDefinition>, ITypeRegistry<TypeDefinition>, IMapBuilder<TypeDefinition>, IArrayResolver<TypeDefinition>, IDictionaryResolver<TypeDefinition> { }
}

namespace App.Codegen
{
    using Builders;

    /// <summary>The document as the generators see it (through DefinitionWrapper).</summary>
    internal interface Definition : IDefinitionBase, INamedTypeBuilder<Definition>, IClassRegistrar<Definition>, GenericHost<Definition>, IObjectTypeBuilder<Definition>, IFileBuilder<Definition>, ITypeRegistry<Definition>, IMapBuilder<Definition>, IArrayResolver<Definition>, IDictionaryResolver<Definition> { }
}
