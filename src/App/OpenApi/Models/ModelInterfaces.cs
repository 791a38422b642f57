/*
 * Declares fluent configuration contracts whose methods return the implementing type T0, so calls
 * can be chained. Each generic interface constrains T0 to itself, which keeps a chain typed as the
 * concrete implementer rather than as the interface. Most methods take a callback that receives a
 * builder from the Builders namespace. IGroupConfig, StringEnumOptions and EnumBuilder also
 * inherit builder contracts.
 */
#nullable enable
using System;
using Builders;

namespace App.OpenApi.Models
{
    internal interface IEntityConfig<T0> where T0 : IEntityConfig<T0>
    {
        T0 Declare(Type type);
        T0 Declare(ITypeReference type);
    }

    internal interface IRecordConfig<T0> where T0 : IRecordConfig<T0>
    {
        T0 Configure(Action<IComponentBuilder> configure);
    }

    internal interface IViewConfig<T0> where T0 : IViewConfig<T0>
    {
        T0 Configure(Action<IInterfaceBuilder> configure);
    }

    internal interface IMixinApplier<T0> where T0 : IMixinApplier<T0>
    {
        T0 Mix(params ITypeReference[] mixins);
    }

    internal interface IDocumentConfig<T0> where T0 : IDocumentConfig<T0>
    {
        T0 Configure(Action<IComponentBuilder> configure);
    }

    internal interface IScopeConfig<T0> where T0 : IScopeConfig<T0>
    {
        T0 Configure(string name, Action<IResponseFilter> configure);
    }

    internal interface IStartable<T0> where T0 : IStartable<T0>
    {
        T0 Start();
    }

    internal interface IResettable<T0> where T0 : IResettable<T0>
    {
        T0 Reset();
    }

    internal interface IAliasConfig<T0> where T0 : IAliasConfig<T0>
    {
        T0 Alias(string name, string alias, string source);
        /// <summary>
        /// Same as the three-argument overload but without a source; the interface leaves that case
        /// to the implementer.
        /// </summary>
        T0 Alias(string name, string alias);
    }

    internal interface ITagConfig<T0> where T0 : ITagConfig<T0>
    {
        T0 Tag(ITypeReference type);
    }

    /// <summary>
    /// Along with its own CommentBuilder overload, this interface inherits Configure overloads for
    /// IDefaultValueBuilder and IResponseFilter callbacks. An implicitly typed lambda whose body
    /// compiles against more than one of them needs an explicit parameter type.
    /// </summary>
    internal interface IGroupConfig<T0> : IRelationConfigurator<T0>, IParameterSource<T0> where T0 : IGroupConfig<T0>
    {
        T0 Configure(Action<CommentBuilder> configure);
    }

    internal interface RootOptions
    {
        void Configure(string name, Action<IValueWriter> configure);
    }

    /// <summary>
    /// Passes itself as T0 to both inherited interfaces, so their Configure overloads also return
    /// StringEnumOptions and the chain continues.
    /// </summary>
    internal interface StringEnumOptions : IRelationConfigurator<StringEnumOptions>, BuilderHost<StringEnumOptions>
    {
        StringEnumOptions Reset();
        StringEnumOptions Name(string name, string value);
    }

    internal interface EnumBuilder : IRelationConfigurator<EnumBuilder>, BuilderHost<EnumBuilder>
    {
        EnumBuilder Reset();
    }
}
