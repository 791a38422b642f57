/*
 * Declares the non-generic mapper contract that ITypedEntityMapper builds on, itself extending
 * ISchemaWriter. Each member returns IEntityMapper, so configuration calls chain. AddMember,
 * OverrideMember and MapRelation share one trailing set of optional arguments: nullability, a
 * read-only flag defaulting to false, a CommentBuilder callback and an IPropertyMetadata callback.
 * The Alias overloads take only names or a bool, with no type information.
 */
#nullable enable

namespace App.OpenApi.Filters;

using Builders;


interface IEntityMapper : ISchemaWriter
{
    /// <summary>
    /// isNullable defaults to null rather than false, so a caller can leave nullability unstated,
    /// as opposed to passing an explicit true or false.
    /// </summary>
    IEntityMapper AddMember(global::System.Type memberType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper AddMember(ITypeReference memberType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper Alias(string name, string alias);
    IEntityMapper Alias(string name);
    IEntityMapper OverrideMember(global::System.Type memberType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper MapRelation(global::System.Type sourceType, global::System.Type targetType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper OverrideMember(ITypeReference memberType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper MapRelation(ITypeReference sourceType, ITypeReference targetType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    /// <summary>
    /// This overload pairs a System.Type source with an ITypeReference target; no overload takes
    /// the reverse pairing.
    /// </summary>
    IEntityMapper MapRelation(global::System.Type sourceType, ITypeReference targetType, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    IEntityMapper Alias(string name, bool enabled);
    IEntityMapper MapRelation(string typeName, string name, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
    /// <summary>
    /// Same as the preceding string overload but with a required IValueWriter callback, placed
    /// before the optional arguments because optional parameters must come last.
    /// </summary>
    IEntityMapper MapRelation(string typeName, string name, global::System.Action<IValueWriter> writeValue, bool? isNullable = null, bool isReadOnly = false, global::System.Action<CommentBuilder>? configureComment = null, global::System.Action<IPropertyMetadata>? configureDecorators = null);
}
