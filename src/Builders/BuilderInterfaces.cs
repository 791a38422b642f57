/*
 * Declares fluent builder contracts for adding enums, classes, dictionaries, arrays, foreign keys
 * and custom files, plus smaller callback-driven configurators. Most methods return T0 so calls
 * chain. When a call also produces something the caller needs later, that value comes back through
 * an out parameter. Many adding methods come in triples: an optional callback, an out-only form,
 * and a callback plus out form. Interfaces constrained to IDefinitionBase declare T0 covariant,
 * while the self-constrained ones keep T0 invariant and return the implementer's own type.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Reflection;
using App.CodegenRules;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using App.PropertyTracking;

namespace Builders
{
    /// <summary>
    /// A member's type can be given as a Type, an ITypeReference or a type-name string. isOptional
    /// defaults to false, and decorators may be empty because it is a params array.
    /// </summary>
    internal interface IComponentBuilder
    {
        IComponentBuilder Declare(Type type, string name, bool isOptional = false, params string[] decorators);
        IComponentBuilder Declare(ITypeReference type, string name, bool isOptional = false, params string[] decorators);
        IComponentBuilder Declare(string typeName, string name, bool isOptional = false, params string[] decorators);
    }

    internal interface IResponseFilter : IFilterSink<IResponseFilter>
    {
        IResponseFilter WithName(string name);
    }

    /// <summary>
    /// Key and value may each be a Type, an ITypeReference or a string, and seven pairings have
    /// overloads. A call pairing an ITypeReference with a string matches none of them. The created
    /// reference is returned through the out parameter, and the return value continues the chain.
    /// </summary>
    internal interface IDictionaryResolver<out T0> where T0 : IDefinitionBase
    {
        T0 ResolveDictionary(Type keyType, Type valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(ITypeReference keyType, ITypeReference valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(string keyType, string valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(Type keyType, ITypeReference valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(ITypeReference keyType, Type valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(Type keyType, string valueType, out CodeTypeReference reference);
        T0 ResolveDictionary(string keyType, Type valueType, out CodeTypeReference reference);
    }

    /// <summary>
    /// The generic forms restrict T to an Enum at compile time, while the Type forms accept any
    /// Type. The nullable-callback overloads can be called with no callback at all.
    /// </summary>
    internal interface GenericHost<out T0> where T0 : IDefinitionBase
    {
        T0 AddEnum(string name, Action<StringEnumOptions>? builder = null);
        T0 AddEnum(string name, out EnumDefinitionResult definition);
        T0 AddEnum(string name, Action<StringEnumOptions> builder, out EnumDefinitionResult definition);
        T0 AddEnum<T>(Action<EnumBuilder>? builder = null) where T : Enum;
        T0 AddEnum<T>(out EnumDefinitionResult definition) where T : Enum;
        T0 AddEnum<T>(Action<EnumBuilder> builder, out EnumDefinitionResult definition) where T : Enum;
        T0 AddEnum(Type type, Action<EnumBuilder>? builder = null);
        T0 AddEnum(Type type, out EnumDefinitionResult definition);
        T0 AddEnum(Type type, Action<EnumBuilder> builder, out EnumDefinitionResult definition);
    }

    /// <summary>
    /// The overload is chosen by the callback's parameter type or the out parameter's type. File
    /// options pair with IValueHolder and doc options with IRecordSource.
    /// </summary>
    internal interface IObjectTypeBuilder<out T0> where T0 : IDefinitionBase
    {
        T0 Configure(string name, Action<StringFileOptions>? builder = null);
        T0 Configure(string name, out IValueHolder holder);
        T0 Configure(string name, Action<StringFileOptions> builder, out IValueHolder holder);
        T0 Configure(Type type, Action<TypeFileOptions>? builder = null);
        T0 Configure(Type type, out IValueHolder holder);
        T0 Configure(Type type, Action<TypeFileOptions> builder, out IValueHolder holder);
        T0 Configure(string name, Action<StringDocOptions>? builder = null);
        T0 Configure(string name, out IRecordSource source);
        T0 Configure(string name, Action<StringDocOptions> builder, out IRecordSource source);
        T0 Configure(Type type, Action<TypeDocOptions>? builder = null);
        T0 Configure(Type type, out IRecordSource source);
        T0 Configure(Type type, Action<TypeDocOptions> builder, out IRecordSource source);
        /// <summary>
        /// Closing a holder yields IVersioned, while closing a source yields IDisplayable. Type
        /// arguments can be passed as a sequence or added through an argument-builder callback.
        /// </summary>
        T0 MakeGeneric(IValueHolder holder, IEnumerable<ITypeReference> types, out IVersioned result);
        T0 MakeGeneric(IValueHolder holder, Action<IArgumentBuilder> arguments, out IVersioned result);
        T0 MakeGeneric(IRecordSource source, IEnumerable<ITypeReference> types, out IDisplayable result);
        T0 MakeGeneric(IRecordSource source, Action<IArgumentBuilder> arguments, out IDisplayable result);
    }

    internal interface IMapBuilder<out T0> where T0 : IDefinitionBase
    {
        /// <summary>
        /// A Type[] argument binds here rather than to the IEnumerable overload, since the array
        /// converts by identity.
        /// </summary>
        T0 Include(params Type[] types);
        T0 Include(IEnumerable<Type> types);
        T0 Include(params Assembly[] sourceAssemblies);
    }

    internal interface INamedTypeBuilder<out T0> where T0 : IDefinitionBase
    {
        T0 Configure(string name, Action<Endpoint>? builder = null);
        T0 Configure(string name, out IImplementation implementation);
        T0 Configure(string name, Action<Endpoint> builder, out IImplementation implementation);
        /// <summary>
        /// T has no constraint, unlike AddEnum&lt;T&gt;.
        /// </summary>
        T0 Index<T>(Action<EnumItemOptions<T>>? builder = null);
        T0 Index<T>(out IImplementation implementation);
        T0 Index<T>(Action<EnumItemOptions<T>> builder, out IImplementation implementation);
        T0 Configure(Type type, Action<TypeClassOptions>? builder = null);
        T0 Configure(Type type, out IImplementation implementation);
        T0 Configure(Type type, Action<TypeClassOptions> builder, out IImplementation implementation);
    }

    /// <summary>
    /// Each form returns the resulting property bag through the out parameter. Names may be given
    /// as a string, a generic argument or a Type.
    /// </summary>
    internal interface IForeignKeyBuilder<out T0> where T0 : IDefinitionBase
    {
        T0 ForeignKey(string name, Action<StringForeignKeyOptions>? builder = null);
        T0 ForeignKey(string name, out IPropertyBag properties);
        T0 ForeignKey(string name, Action<StringForeignKeyOptions> builder, out IPropertyBag properties);
        T0 ForeignKey<T>(Action<GenericForeignKeyOptions<T>>? builder = null);
        T0 ForeignKey<T>(out IPropertyBag properties);
        T0 ForeignKey<T>(Action<GenericForeignKeyOptions<T>> builder, out IPropertyBag properties);
        T0 ForeignKey(Type type, Action<TypeForeignKeyOptions>? builder = null);
        T0 ForeignKey(Type type, out IPropertyBag properties);
        T0 ForeignKey(Type type, Action<TypeForeignKeyOptions> builder, out IPropertyBag properties);
    }

    internal interface ITypeRegistry<out T0> where T0 : IDefinitionBase
    {
        /// <summary>
        /// The only member takes a mandatory RootOptions callback and always reports its outcome
        /// through the out parameter.
        /// </summary>
        T0 Build(Action<RootOptions> configure, out ExtensionResult result);
    }

    /// <summary>
    /// The terminal call returns the implementer itself, so a chain can continue after it.
    /// </summary>
    internal interface IFinishable<T0> where T0 : IFinishable<T0>
    {
        T0 Finish();
    }

    internal interface IColumnConfigurator<T0> where T0 : IColumnConfigurator<T0>
    {
        T0 Configure(Action<IComponentBuilder> configure);
    }

    internal interface ICompletable<T0> where T0 : ICompletable<T0>
    {
        T0 Complete();
    }

    internal interface ISeedBuilder<T0> where T0 : ISeedBuilder<T0>
    {
        T0 Seed(ITypeReference type);
    }

    internal interface IOwnedBuilder<T0> where T0 : IOwnedBuilder<T0>
    {
        T0 Own(Action<IComponentBuilder> configure);
    }

    /// <summary>
    /// Because these are const, their values are copied into every compiled caller, so callers must
    /// be rebuilt after changing them.
    /// </summary>
    internal static class TypeNameKeys
    {
        public const string CustomFileTypeName = "$EvteNia.CustomFile.TypeName";
        public const string ClassTypeName = "$EvteNia.Class.TypeName";
    }

    internal interface ISchemaContainer
    {
        ISchemaRoot GetSchemaRoot();
    }

    internal interface ValueWriter
    {
        /// <summary>
        /// Returns itself so several orders can be set in one chain. The interface sets no range on
        /// the order value.
        /// </summary>
        ValueWriter Order(string name, int order);
    }

    internal interface IDefaultValueBuilder : IFluentBuilder<IDefaultValueBuilder>
    {
        IDefaultValueBuilder WithTag(string tag);
    }

    internal interface IChainBuilder<out T0>
    {
        T0 Chain(Type type);
        T0 Chain(ITypeReference type);
        /// <summary>
        /// The parameterless overload takes no type, unlike the other two.
        /// </summary>
        T0 Chain();
    }

    internal interface IFieldConfigurator<out T0>
    {
        T0 Configure(Action<IComponentBuilder> configure);
    }

    internal interface IParameterSource<out T0>
    {
        T0 Configure(Action<IResponseFilter> configure);
    }

    internal interface ISubscribable<out T0>
    {
        T0 Configure(Action<IEmitArgs> configure);
    }

    internal interface IServiceScope<out T0>
    {
        /// <summary>
        /// Only content is required, and path and fileName default to null.
        /// </summary>
        T0 Configure(string content, string? path = null, string? fileName = null);
    }

    internal interface IHeaderBuilder<out T0>
    {
        T0 Configure(Action<IKeyBuilder> configure);
    }

    /// <summary>
    /// The two overloads differ only in the callback's parameter type, so lambdas that fit both
    /// need an explicit parameter type.
    /// </summary>
    internal interface BuilderHost<out T0>
    {
        T0 Configure(Action<ValueWriter> configure);
        T0 Configure(Action<CommentBuilder> configure);
    }

    internal interface IRelationConfigurator<out T0>
    {
        T0 Configure(Action<IDefaultValueBuilder> configure);
    }

    internal interface IBodyWriter<out T0>
    {
        T0 Configure(Action<IRuleChain> configure);
    }

    internal interface ISchemaContextExtensions<out T0>
    {
        T0 Configure(Action<IInterfaceBuilder> configure);
    }

    internal interface IBodySource<out T0>
    {
        T0 Configure(Action<ISchemaWriter> configure);
    }

    /// <summary>
    /// Implementers must supply both SetFlag and the inherited Configure, and both return the same
    /// T0.
    /// </summary>
    internal interface IFlagConfigurator<out T0> : IFieldConfigurator<T0>
    {
        T0 SetFlag(bool value);
    }

    internal interface IStringOption<out T0>
    {
        T0 SetOption(string value);
    }

    internal interface IOptionsBuilder<out T0>
    {
        T0 Configure(Action<IEntityMapper> configure);
    }

    /// <summary>
    /// Only T0 is covariant. T1 is passed unchanged into ITypedEntityMapper, so it must match
    /// exactly.
    /// </summary>
    internal interface IGenericBuilder<out T0, T1>
    {
        T0 Configure(Action<ITypedEntityMapper<T1>> configure);
    }

    internal interface IArrayResolver<out T0> where T0 : IDefinitionBase
    {
        /// <summary>
        /// The item type takes the same three forms as dictionary keys, and the array reference
        /// comes back through the out parameter.
        /// </summary>
        T0 CreateArray(Type itemType, out ArrayReference reference);
        T0 CreateArray(ITypeReference itemType, out ArrayReference reference);
        T0 CreateArray(string itemType, out ArrayReference reference);
    }

    internal interface IClassRegistrar<out T0> where T0 : IDefinitionBase
    {
        T0 Configure(string name, Action<StringClassOptions>? builder = null);
        T0 Configure(string name, out ClassDefinitionResult definition);
        T0 Configure(string name, Action<StringClassOptions> builder, out ClassDefinitionResult definition);
        /// <summary>
        /// The generic form hands the callback options typed by T, while the Type form uses the
        /// non-generic ClassBuilder.
        /// </summary>
        T0 MapGeneric<T>(Action<ICollectionOptions<T>>? builder = null);
        T0 MapGeneric<T>(out ClassDefinitionResult definition);
        T0 MapGeneric<T>(Action<ICollectionOptions<T>> builder, out ClassDefinitionResult definition);
        T0 Configure(Type type, Action<ClassBuilder>? builder = null);
        T0 Configure(Type type, out ClassDefinitionResult definition);
        T0 Configure(Type type, Action<ClassBuilder> builder, out ClassDefinitionResult definition);
    }

    internal interface IFileBuilder<out T0> where T0 : IDefinitionBase
    {
        T0 AddCustomFile(string name, Action<ExtractedItem>? builder = null);
        T0 AddCustomFile(string name, Action<ExtractedItem> builder, out TypeDescriptor descriptor);
        /// <summary>
        /// The callback here receives T0, the same builder type this method returns. This group has
        /// no out-only overload, and the only out overload requires a callback.
        /// </summary>
        T0 AddCustomFile(string name, Action<T0> configure);
    }
}
