/*
 * Holds one constructor template as four fields (parameter infos, an ItemSetBase carrying the
 * generated text, the properties and an optional context) and gives it record-style value
 * semantics. Equality, hashing and ToString all read these four fields plus ModelType. The copy
 * constructor and Deconstruct also list them, so a new field must be added to each of these
 * members. Clone goes through the protected copy constructor, which a subclass can extend while
 * overriding Clone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Annotations;

namespace App.Extensions
{
    internal class ConstructorTemplateData : IEquatable<ConstructorTemplateData>
    {
        /// <summary>
        /// Default equality compares this array by reference, so two instances built from
        /// separately fetched parameter arrays are unequal even when their contents match.
        /// </summary>
        private ParameterInfo[] parameters;
        private ItemSetBase constructorTemplate;
        /// <summary>
        /// Compared through the runtime object's own Equals, which for a List&lt;T&gt; or an array
        /// means the same instance, not the same items.
        /// </summary>
        private IEnumerable<PropertyInfo> propertiesInConstructor;
        private ConstructorContext? constructorContext;

        public ConstructorTemplateData(ParameterInfo[] parameters,
                                       ItemSetBase constructorTemplate,
                                       IEnumerable<PropertyInfo> propertiesInConstructor,
                                       ConstructorContext? constructorContext = null)
        {
            this.parameters = parameters;
            this.constructorTemplate = constructorTemplate;
            this.propertiesInConstructor = propertiesInConstructor;
            this.constructorContext = constructorContext;
        }

        /// <summary>
        /// Copies references only, so a clone shares the parameter array and property sequence with
        /// the original, and changing an element of one shows in both.
        /// </summary>
        protected ConstructorTemplateData(ConstructorTemplateData original)
        {
            parameters = original.parameters;
            constructorTemplate = original.constructorTemplate;
            propertiesInConstructor = original.propertiesInConstructor;
            constructorContext = original.constructorContext;
        }

        /// <summary>
        /// Part of both equality and the hash, so a derived type that overrides this is never equal
        /// to a base instance, even with identical fields.
        /// </summary>
        protected virtual Type ModelType => typeof(ConstructorTemplateData);

        public ParameterInfo[] GetParameters()
        {
            return parameters;
        }

        public void SetParameters(ParameterInfo[] value)
        {
            parameters = value;
        }

        public ItemSetBase GetTemplate()
        {
            return constructorTemplate;
        }

        public void SetTemplate(ItemSetBase value)
        {
            constructorTemplate = value;
        }

        public IEnumerable<PropertyInfo> GetProperties()
        {
            return propertiesInConstructor;
        }

        public void SetProperties(IEnumerable<PropertyInfo> value)
        {
            propertiesInConstructor = value;
        }

        public ConstructorContext? GetContext()
        {
            return constructorContext;
        }

        public void SetContext(ConstructorContext? value)
        {
            constructorContext = value;
        }

        /// <summary>
        /// Produces text such as "ConstructorTemplateData { Parameters =
        /// System.Reflection.ParameterInfo[], ConstructorTemplate = ... }", because the array
        /// prints its type name rather than its items.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("ConstructorTemplateData");
            builder.Append(" { ");

            if (AppendMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool AppendMembers(StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException instead of overflowing the stack when
            // nested member ToString calls recurse deeply; a null member appends nothing.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Parameters = ");
            builder.Append(GetParameters());
            builder.Append(", ConstructorTemplate = ");
            builder.Append(GetTemplate());
            builder.Append(", PropertiesInConstructor = ");
            builder.Append(GetProperties());
            builder.Append(", ConstructorContext = ");
            builder.Append(GetContext());
            // Returning true makes ToString add the space before the closing brace.
            return true;
        }

        public static bool operator !=(ConstructorTemplateData? left, ConstructorTemplateData? right)
        {
            return !(left == right);
        }

        public static bool operator ==(ConstructorTemplateData? left, ConstructorTemplateData? right)
        {
            // Two nulls are equal through ReferenceEquals; a null left with a non-null right gives
            // false without calling Equals.
            return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
        }

        public override int GetHashCode()
        {
            // Folds the five hashes in a fixed order, multiplying by the same constant at each
            // step, so swapping two field values changes the hash; it uses the same comparers as
            // Equals, keeping equal instances on equal hashes.
            return (((EqualityComparer<Type>.Default.GetHashCode(ModelType) * -1521134295
                      + EqualityComparer<ParameterInfo[]>.Default.GetHashCode(parameters)) * -1521134295
                     + EqualityComparer<ItemSetBase>.Default.GetHashCode(constructorTemplate)) * -1521134295
                    + EqualityComparer<IEnumerable<PropertyInfo>>.Default.GetHashCode(propertiesInConstructor)) * -1521134295
                   + EqualityComparer<ConstructorContext?>.Default.GetHashCode(constructorContext);
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as ConstructorTemplateData);
        }

        public virtual bool Equals(ConstructorTemplateData? other)
        {
            return ReferenceEquals(this, other)
                   || (other is not null
                       && ModelType == other.ModelType
                       && EqualityComparer<ParameterInfo[]>.Default.Equals(parameters, other.parameters)
                       && EqualityComparer<ItemSetBase>.Default.Equals(constructorTemplate, other.constructorTemplate)
                       && EqualityComparer<IEnumerable<PropertyInfo>>.Default.Equals(propertiesInConstructor, other.propertiesInConstructor)
                       && EqualityComparer<ConstructorContext?>.Default.Equals(constructorContext, other.constructorContext));
        }

        public virtual ConstructorTemplateData Clone()
        {
            return new ConstructorTemplateData(this);
        }

        /// <summary>
        /// Allows positional use such as var (p, t, props, ctx) = data; it reads through the
        /// getters, so it returns the values as they stand after any Set call.
        /// </summary>
        public void Deconstruct(out ParameterInfo[] parameters,
                                out ItemSetBase constructorTemplate,
                                out IEnumerable<PropertyInfo> propertiesInConstructor,
                                out ConstructorContext? constructorContext)
        {
            parameters = GetParameters();
            constructorTemplate = GetTemplate();
            propertiesInConstructor = GetProperties();
            constructorContext = GetContext();
        }
    }
}
