/*
 * Describes a property whose type comes from a template string together with the items that
 * template refers to, plus an optional flag. The object is mutable. Equals, GetHashCode and
 * ToString all read the four fields after ConfigurationType. The template list is compared, hashed
 * and cloned by reference, so entries match only when they hold the same list instance. Unlike the
 * comment entry, the reference list here is declared non-nullable and has no default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Annotations;

namespace Builders;

internal class TemplatedPropertyEntry : IEquatable<TemplatedPropertyEntry>
{
    private PropertyInfo property;
    private String typeTemplate;
    private List<ItemInfo> templateReferences;
    private Boolean isOptional;

    /// <summary>
    /// templateReferences must be supplied; only isOptional has a default, false.
    /// </summary>
    public TemplatedPropertyEntry(PropertyInfo property, String typeTemplate, List<ItemInfo> templateReferences, Boolean isOptional = false)
    {
        this.property = property;
        this.typeTemplate = typeTemplate;
        this.templateReferences = templateReferences;
        this.isOptional = isOptional;
    }

    protected TemplatedPropertyEntry(TemplatedPropertyEntry original)
    {
        property = original.property;
        typeTemplate = original.typeTemplate;
        // The clone shares the original's reference list, so editing that list through either
        // entry changes both.
        templateReferences = original.templateReferences;
        isOptional = original.isOptional;
    }

    /// <summary>
    /// Checked first in Equals and hashed first, so a subclass overriding it is never equal to a
    /// base instance.
    /// </summary>
    protected virtual Type ConfigurationType => typeof(TemplatedPropertyEntry);

    public PropertyInfo GetProperty() => property;

    public void SetProperty(PropertyInfo value) => property = value;

    public String GetTypeTemplate() => typeTemplate;

    public void SetTypeTemplate(String value) => typeTemplate = value;

    public List<ItemInfo> GetTemplateReferences() => templateReferences;

    public void SetTemplateReferences(List<ItemInfo> value) => templateReferences = value;

    public Boolean GetIsOptional() => isOptional;

    public void SetIsOptional(Boolean value) => isOptional = value;

    public override String ToString()
    {
        var builder = new StringBuilder();
        builder.Append("TemplateBasedPropertyConfiguration");
        builder.Append(" { ");
        // AppendFields here returns true, e.g. "TemplateBasedPropertyConfiguration { Property =
        // ..., TypeTemplate = List<{0}>, TemplateReferences = <list type name>, IsOptional = False
        // }".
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
        builder.Append("Property = ");
        builder.Append((object)GetProperty());
        builder.Append(", TypeTemplate = ");
        builder.Append((object)GetTypeTemplate());
        builder.Append(", TemplateReferences = ");
        // Appends the list's type name, not the template references it holds.
        builder.Append((object)GetTemplateReferences());
        builder.Append(", IsOptional = ");
        builder.Append(GetIsOptional().ToString());
        return true;
    }

    public static Boolean operator !=(TemplatedPropertyEntry left, TemplatedPropertyEntry right) => !(left == right);

    public static Boolean operator ==(TemplatedPropertyEntry left, TemplatedPropertyEntry right)
        => ReferenceEquals(left, right) || (left is not null && left.Equals(right));

    public override Int32 GetHashCode()
    {
        var hash = EqualityComparer<Type>.Default.GetHashCode(ConfigurationType);
        hash = hash * -1521134295 + EqualityComparer<PropertyInfo>.Default.GetHashCode(property);
        hash = hash * -1521134295 + EqualityComparer<String>.Default.GetHashCode(typeTemplate);
        // Hashes the list by reference, so replacing it with an equal-content list via
        // SetTemplateReferences changes the hash.
        hash = hash * -1521134295 + EqualityComparer<List<ItemInfo>>.Default.GetHashCode(templateReferences);
        hash = hash * -1521134295 + EqualityComparer<Boolean>.Default.GetHashCode(isOptional);
        return hash;
    }

    public override Boolean Equals(object obj) => Equals(obj as TemplatedPropertyEntry);

    public virtual Boolean Equals(TemplatedPropertyEntry other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // Two entries built with separate lists of the same items are unequal, since List uses
        // reference equality.
        return other is not null
            && ConfigurationType == other.ConfigurationType
            && EqualityComparer<PropertyInfo>.Default.Equals(property, other.property)
            && EqualityComparer<String>.Default.Equals(typeTemplate, other.typeTemplate)
            && EqualityComparer<List<ItemInfo>>.Default.Equals(templateReferences, other.templateReferences)
            && EqualityComparer<Boolean>.Default.Equals(isOptional, other.isOptional);
    }

    public virtual TemplatedPropertyEntry Clone() => new TemplatedPropertyEntry(this);

    /// <summary>
    /// Yields the fields in constructor order, so a deconstructed entry can be rebuilt by passing
    /// the four values back to the constructor.
    /// </summary>
    public void Deconstruct(out PropertyInfo property, out String typeTemplate, out List<ItemInfo> templateReferences, out Boolean isOptional)
    {
        property = GetProperty();
        typeTemplate = GetTypeTemplate();
        templateReferences = GetTemplateReferences();
        isOptional = GetIsOptional();
    }
}
