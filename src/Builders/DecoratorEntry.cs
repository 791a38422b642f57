/*
 * Pairs a property name with a list of decorator sets as a mutable value object whose equality,
 * hash and text form all come from those two fields and ConfigurationType. The list is held by
 * reference throughout. Equals, GetHashCode, Clone and Deconstruct therefore all see the same list
 * instance, and a clone mutated through its setter stays independent only for the field it
 * replaces.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Annotations;

namespace Builders;

internal class DecoratorEntry : IEquatable<DecoratorEntry>
{
    private String propertyName;
    private List<ItemSetBase> decorators;

    public DecoratorEntry(String propertyName, List<ItemSetBase> decorators)
    {
        this.propertyName = propertyName;
        this.decorators = decorators;
    }

    protected DecoratorEntry(DecoratorEntry original)
    {
        propertyName = original.propertyName;
        // The clone receives the same decorator list, not a copy.
        decorators = original.decorators;
    }

    /// <summary>
    /// Checked in Equals and mixed first into the hash, so a subclass overriding it never equals a
    /// base instance.
    /// </summary>
    protected virtual Type ConfigurationType => typeof(DecoratorEntry);

    public String GetPropertyName() => propertyName;

    public void SetPropertyName(String value) => propertyName = value;

    public List<ItemSetBase> GetDecorators() => decorators;

    public void SetDecorators(List<ItemSetBase> value) => decorators = value;

    public override String ToString()
    {
        var builder = new StringBuilder();
        builder.Append("PropertyDecoratorConfiguration");
        builder.Append(" { ");
        // AppendFields here returns true, so the output always ends with " }" after the decorators
        // value.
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
        builder.Append(", Decorators = ");
        // Prints the list's type name, not the decorator sets it contains.
        builder.Append((object)GetDecorators());
        return true;
    }

    public static Boolean operator !=(DecoratorEntry left, DecoratorEntry right) => !(left == right);

    public static Boolean operator ==(DecoratorEntry left, DecoratorEntry right)
        => ReferenceEquals(left, right) || (left is not null && left.Equals(right));

    public override Int32 GetHashCode()
    {
        var hash = EqualityComparer<Type>.Default.GetHashCode(ConfigurationType);
        hash = hash * -1521134295 + EqualityComparer<String>.Default.GetHashCode(propertyName);
        // Hashes the list by reference, matching Equals, so equal entries give equal hashes only
        // while they share one list instance.
        hash = hash * -1521134295 + EqualityComparer<List<ItemSetBase>>.Default.GetHashCode(decorators);
        return hash;
    }

    public override Boolean Equals(object obj) => Equals(obj as DecoratorEntry);

    public virtual Boolean Equals(DecoratorEntry other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        // Two entries with separate lists of identical decorators are unequal, because List uses
        // reference equality.
        return other is not null
            && ConfigurationType == other.ConfigurationType
            && EqualityComparer<String>.Default.Equals(propertyName, other.propertyName)
            && EqualityComparer<List<ItemSetBase>>.Default.Equals(decorators, other.decorators);
    }

    public virtual DecoratorEntry Clone() => new DecoratorEntry(this);

    public void Deconstruct(out String propertyName, out List<ItemSetBase> decorators)
    {
        propertyName = GetPropertyName();
        decorators = GetDecorators();
    }
}
