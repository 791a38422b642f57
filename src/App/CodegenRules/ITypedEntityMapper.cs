/*
 * Declares a generic, chainable mapper contract over T0 that extends IEntityMapper. Every member
 * returns the same typed interface, so calls can be strung together in one expression without
 * losing T0. The members are Alias and MapRelation overloads that differ in how a member's type is
 * given: a System.Type, an ITypeReference, a source and target pair, a type name string, or a
 * lambda expression picking from T0.
 */
#nullable enable

namespace App.CodegenRules;

using Builders;
using App.OpenApi.Filters;
using System;
using System.Linq.Expressions;


interface ITypedEntityMapper<T0> : IEntityMapper
{
    ITypedEntityMapper<T0> Alias(global::System.Type memberType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    ITypedEntityMapper<T0> Alias(ITypeReference memberType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    ITypedEntityMapper<T0> MapRelation(string name, string alias);
    /// <summary>
    /// The lambda's body is typed as object, so selecting a value-type property puts a boxing
    /// conversion node into the expression tree.
    /// </summary>
    ITypedEntityMapper<T0> Alias(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> property, string alias);
    ITypedEntityMapper<T0> MapRelation(string name);
    ITypedEntityMapper<T0> Alias(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> property);
    ITypedEntityMapper<T0> MapRelation(global::System.Type memberType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    ITypedEntityMapper<T0> Alias(global::System.Type sourceType, global::System.Type targetType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    ITypedEntityMapper<T0> MapRelation(ITypeReference memberType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    ITypedEntityMapper<T0> Alias(ITypeReference sourceType, ITypeReference targetType, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    /// <summary>
    /// The bool overloads take only a name or selector plus a flag, with no type, nullability or
    /// comment arguments.
    /// </summary>
    ITypedEntityMapper<T0> MapRelation(string name, bool enabled);
    ITypedEntityMapper<T0> Alias(global::System.Linq.Expressions.Expression<global::System.Func<T0, object>> property, bool enabled);
    ITypedEntityMapper<T0> Alias(string typeName, string name, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
    /// <summary>
    /// Only this overload takes an IValueWriter callback, and it is required, so it sits before the
    /// optional arguments.
    /// </summary>
    ITypedEntityMapper<T0> Alias(string typeName, string name, global::System.Action<IValueWriter> writeValue, bool? isNullable = null, global::System.Action<CommentBuilder>? configureComment = null);
}
