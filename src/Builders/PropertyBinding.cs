/*
 * Pairs a reflected property with an optional flag as a mutable value object, with no type name or
 * template attached. Equality, hashing and ToString read both fields after ConfigurationType.
 * Clone copies through the protected constructor, so the copy shares the same PropertyInfo while
 * its flag can then be changed independently with SetIsOptional.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Builders;

internal class PropertyBinding : IEquatable<PropertyBinding>
{
    private PropertyInfo property;
    private Boolean isOptional;

    /// <summary>
    /// Passing only a property produces a required binding, since isOptional defaults to false.
    /// </summary>
    public PropertyBinding(PropertyInfo property, Boolean isOptional = false)
    {
        this.property = property;
        this.isOptional = isOptional;
    }

    protected PropertyBinding(PropertyBinding original)
    {
        property = original.property;
        isOptional = original.isOptional;
    }

    /// <summary>
    /// Part of equality and the hash, so an overriding subclass never equals a base instance with
    /// the same values.
    /// </summary>
    protected virtual Type ConfigurationType => typeof(PropertyBinding);

    public PropertyInfo GetProperty() => property;

    public void SetProperty(PropertyInfo value) => property = value;

    public Boolean GetIsOptional() => isOptional;

    public void SetIsOptional(Boolean value) => isOptional = value;

    public override String ToString()
    {
        var builder = new StringBuilder();
        builder.Append("AddPropertyConfiguration");
        builder.Append(" { ");
        // AppendFields here returns true, e.g. "AddPropertyConfiguration { Property = ...,
        // IsOptional = True }".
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
        builder.Append(", IsOptional = ");
        builder.Append(GetIsOptional().ToString());
        return true;
    }

    public static Boolean operator !=(PropertyBinding left, PropertyBinding right) => !(left == right);

    public static Boolean operator ==(PropertyBinding left, PropertyBinding right)
        => ReferenceEquals(left, right) || (left is not null && left.Equals(right));

    public override Int32 GetHashCode()
    {
        var hash = EqualityComparer<Type>.Default.GetHashCode(ConfigurationType);
        // The multiply-and-add chain folds fields in the same order Equals compares them, keeping
        // equal entries on equal hashes.
        hash = hash * -1521134295 + EqualityComparer<PropertyInfo>.Default.GetHashCode(property);
        hash = hash * -1521134295 + EqualityComparer<Boolean>.Default.GetHashCode(isOptional);
        return hash;
    }

    public override Boolean Equals(object obj) => Equals(obj as PropertyBinding);

    public virtual Boolean Equals(PropertyBinding other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // A null other or a differing ConfigurationType returns false before the fields are
        // compared.
        return other is not null
            && ConfigurationType == other.ConfigurationType
            && EqualityComparer<PropertyInfo>.Default.Equals(property, other.property)
            && EqualityComparer<Boolean>.Default.Equals(isOptional, other.isOptional);
    }

    public virtual PropertyBinding Clone() => new PropertyBinding(this);

    public void Deconstruct(out PropertyInfo property, out Boolean isOptional)
    {
        property = GetProperty();
        isOptional = GetIsOptional();
    }
}
