/*
 * Lets a property known only by name pass as a PropertyInfo. DeclaredProperty answers reflection
 * with a fixed name and declaring type and nothing more, and NullableMapping adds the TypeScript
 * type name. No value can be read or written through it.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace App.PropertyTracking
{
    /// <summary>
    /// A property declared by name and TypeScript type name only: it has no CLR property type, and
    /// HasDefault tells whether it is written with an initializer.
    /// </summary>
    internal class NullableMapping : DeclaredProperty
    {
        /// <summary>
        /// hasDefault is passed on unchanged, so all three of its states (null, true and false)
        /// survive.
        /// </summary>
        public NullableMapping(Type? declaringType, string name, string typeName, bool? hasDefault)
            : base(declaringType, name, hasDefault)
        {
            TypeName = typeName;
        }

        public string TypeName { get; }
    }

    /// <summary>
    /// A property that a document entry declares without a CLR property behind it.
    /// </summary>
    internal abstract class DeclaredProperty : PropertyInfo
    {
        private readonly Type? declaringType;
        private readonly string name;

        protected DeclaredProperty(Type? declaringType, string name, bool? hasDefault)
        {
            this.declaringType = declaringType;
            this.name = name;
            HasDefault = hasDefault;
        }

        public bool? HasDefault { get; }

        public override string Name => name;

        public override Type? DeclaringType => declaringType;

        /// <summary>
        /// ReflectedType gives the declaring type, which may be null.
        /// </summary>
        public override Type? ReflectedType => declaringType;

        /// <summary>
        /// PropertyType returns null, so the type is available only as the TypeName string of
        /// NullableMapping.
        /// </summary>
        public override Type PropertyType => null!;

        public override PropertyAttributes Attributes => PropertyAttributes.None;

        /// <summary>
        /// Both access flags are false and there are no accessors: GetValue returns null and
        /// SetValue does nothing.
        /// </summary>
        public override bool CanRead => false;

        public override bool CanWrite => false;

        public override MethodInfo[] GetAccessors(bool nonPublic) => Array.Empty<MethodInfo>();

        public override MethodInfo? GetGetMethod(bool nonPublic) => null;

        public override MethodInfo? GetSetMethod(bool nonPublic) => null;

        public override ParameterInfo[] GetIndexParameters() => Array.Empty<ParameterInfo>();

        public override object? GetValue(object? obj, BindingFlags invokeAttr, Binder? binder, object?[]? index, CultureInfo? culture) => null;

        public override void SetValue(object? obj, object? value, BindingFlags invokeAttr, Binder? binder, object?[]? index, CultureInfo? culture)
        {
        }

        /// <summary>
        /// No attributes are reported: both lookups return empty arrays, and IsDefined is false for
        /// any type.
        /// </summary>
        public override object[] GetCustomAttributes(bool inherit) => Array.Empty<object>();

        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => Array.Empty<object>();

        public override bool IsDefined(Type attributeType, bool inherit) => false;
    }
}
