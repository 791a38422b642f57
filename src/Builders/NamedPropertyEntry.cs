/*
 * Binds a reflected property to a type name string and an optional flag, as a mutable value
 * object. ToString, Equals and GetHashCode each walk the same three fields after ConfigurationType
 * in one fixed order. Any new field must be added to all of them, and to the copy constructor and
 * Deconstruct, to keep equal entries hashing alike. Clone goes through the protected copy
 * constructor so subclasses can extend it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Builders;

internal class NamedPropertyEntry : IEquatable<NamedPropertyEntry>
{
    private PropertyInfo property;
    private String typeName;
    private Boolean isOptional;

    /// <summary>
    /// isOptional defaults to false when only the property and type name are given.
    /// </summary>
    public NamedPropertyEntry(PropertyInfo property, String typeName, Boolean isOptional = false)
    {
        this.property = property;
        this.typeName = typeName;
        this.isOptional = isOptional;
    }

    protected NamedPropertyEntry(NamedPropertyEntry original)
    {
        // Copies all three fields, so the clone refers to the same PropertyInfo object as the
        // original.
        property = original.property;
        typeName = original.typeName;
        isOptional = original.isOptional;
    }

    /// <summary>
    /// Checked before any field in Equals, so a subclass that overrides it never compares equal to
    /// a plain instance.
    /// </summary>
    protected virtual Type ConfigurationType => typeof(NamedPropertyEntry);

    public PropertyInfo GetProperty() => property;

    public void SetProperty(PropertyInfo value) => property = value;

    public String GetTypeName() => typeName;

    public void SetTypeName(String value) => typeName = value;

    public Boolean GetIsOptional() => isOptional;

    public void SetIsOptional(Boolean value) => isOptional = value;

    public override String ToString()
    {
        var builder = new StringBuilder();
        builder.Append("StringBasedPropertyConfiguration");
        builder.Append(" { ");
        // AppendFields here returns true, giving e.g. "StringBasedPropertyConfiguration { Property
        // = ..., TypeName = Guid, IsOptional = False }".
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
        builder.Append(", TypeName = ");
        builder.Append((object)GetTypeName());
        builder.Append(", IsOptional = ");
        // Boolean.ToString writes "True" or "False" with a capital letter.
        builder.Append(GetIsOptional().ToString());
        return true;
    }

    public static Boolean operator !=(NamedPropertyEntry left, NamedPropertyEntry right) => !(left == right);

    public static Boolean operator ==(NamedPropertyEntry left, NamedPropertyEntry right)
        => ReferenceEquals(left, right) || (left is not null && left.Equals(right));

    public override Int32 GetHashCode()
    {
        // Each following line multiplies the running hash and adds one field's hash, in the same
        // order Equals compares; a null field contributes 0.
        var hash = EqualityComparer<Type>.Default.GetHashCode(ConfigurationType);
        hash = hash * -1521134295 + EqualityComparer<PropertyInfo>.Default.GetHashCode(property);
        hash = hash * -1521134295 + EqualityComparer<String>.Default.GetHashCode(typeName);
        hash = hash * -1521134295 + EqualityComparer<Boolean>.Default.GetHashCode(isOptional);
        return hash;
    }

    public override Boolean Equals(object obj) => Equals(obj as NamedPropertyEntry);

    public virtual Boolean Equals(NamedPropertyEntry other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // Comparisons short-circuit left to right, so a differing ConfigurationType returns false
        // before any field is read.
        return other is not null
            && ConfigurationType == other.ConfigurationType
            && EqualityComparer<PropertyInfo>.Default.Equals(property, other.property)
            && EqualityComparer<String>.Default.Equals(typeName, other.typeName)
            && EqualityComparer<Boolean>.Default.Equals(isOptional, other.isOptional);
    }

    public virtual NamedPropertyEntry Clone() => new NamedPropertyEntry(this);

    public void Deconstruct(out PropertyInfo property, out String typeName, out Boolean isOptional)
    {
        property = GetProperty();
        typeName = GetTypeName();
        isOptional = GetIsOptional();
    }
}
