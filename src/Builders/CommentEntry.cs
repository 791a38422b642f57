/*
 * Holds a property name, a comment text and an optional list of template references as a mutable
 * value object. Equality, hashing and ToString all read these three fields plus ConfigurationType.
 * Two entries match only when the runtime configuration type, both strings and the very same list
 * instance agree. A subclass reuses the protected copy constructor by overriding Clone and
 * ConfigurationType together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Annotations;

namespace Builders;

internal class CommentEntry : IEquatable<CommentEntry>
{
    private String propertyName;
    private String commentText;
    private List<ItemInfo>? templateReferences;

    public CommentEntry(String propertyName, String commentText, List<ItemInfo>? TemplateReferences = null)
    {
        this.propertyName = propertyName;
        this.commentText = commentText;
        templateReferences = TemplateReferences;
    }

    /// <summary>
    /// Copies references field by field, so a clone shares the original's template list: adding to
    /// it through one entry shows up in the other.
    /// </summary>
    protected CommentEntry(CommentEntry original)
    {
        propertyName = original.propertyName;
        commentText = original.commentText;
        templateReferences = original.templateReferences;
    }

    /// <summary>
    /// Checked in Equals and hashed first, so a subclass overriding this never equals a base
    /// instance with identical field values.
    /// </summary>
    protected virtual Type ConfigurationType => typeof(CommentEntry);

    public String GetPropertyName() => propertyName;

    public void SetPropertyName(String value) => propertyName = value;

    public String GetCommentText() => commentText;

    public void SetCommentText(String value) => commentText = value;

    public List<ItemInfo>? TemplateReferences
    {
        get => templateReferences;
        set => templateReferences = value;
    }

    public override String ToString()
    {
        var builder = new StringBuilder();
        builder.Append("PropertyCommentConfiguration");
        builder.Append(" { ");
        // AppendFields here returns true, so a space always precedes the brace. A null list gives
        // "PropertyCommentConfiguration { PropertyName = Id, CommentText = Note,
        // TemplateReferences =  }", with the double space from the empty value.
        if (AppendFields(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    protected virtual Boolean AppendFields(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("PropertyName = ");
        builder.Append((object)GetPropertyName());
        builder.Append(", CommentText = ");
        builder.Append((object)GetCommentText());
        builder.Append(", TemplateReferences = ");
        // A null list appends nothing, and a non-null list prints its type name rather than its
        // items.
        builder.Append((object?)TemplateReferences);
        return true;
    }

    public static Boolean operator !=(CommentEntry left, CommentEntry right) => !(left == right);

    public static Boolean operator ==(CommentEntry left, CommentEntry right)
        => ReferenceEquals(left, right) || (left is not null && left.Equals(right));

    public override Int32 GetHashCode()
    {
        var hash = EqualityComparer<Type>.Default.GetHashCode(ConfigurationType);
        hash = hash * -1521134295 + EqualityComparer<String>.Default.GetHashCode(propertyName);
        hash = hash * -1521134295 + EqualityComparer<String>.Default.GetHashCode(commentText);
        hash = hash * -1521134295 + EqualityComparer<List<ItemInfo>?>.Default.GetHashCode(templateReferences);
        return hash;
    }

    public override Boolean Equals(object obj) => Equals(obj as CommentEntry);

    public virtual Boolean Equals(CommentEntry other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // The default comparer for List is reference equality, so distinct lists holding the same
        // items make two entries unequal.
        return other is not null
            && ConfigurationType == other.ConfigurationType
            && EqualityComparer<String>.Default.Equals(propertyName, other.propertyName)
            && EqualityComparer<String>.Default.Equals(commentText, other.commentText)
            && EqualityComparer<List<ItemInfo>?>.Default.Equals(templateReferences, other.templateReferences);
    }

    public virtual CommentEntry Clone() => new CommentEntry(this);

    public void Deconstruct(out String propertyName, out String commentText, out List<ItemInfo>? TemplateReferences)
    {
        propertyName = GetPropertyName();
        commentText = GetCommentText();
        TemplateReferences = this.TemplateReferences;
    }
}
