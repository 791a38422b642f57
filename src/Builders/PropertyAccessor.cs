#nullable enable
using System;
using System.Globalization;
using System.Reflection;

namespace Builders
{
    /// <summary>
    /// A property that exists only in the document model: it names a member of type propertyType on
    /// declaringType. It has no accessors and holds no value.
    /// </summary>
    internal class PropertyAccessor : PropertyInfo
    {
        private readonly Type declaringType;
        private readonly Type propertyType;
        private readonly string name;

        public PropertyAccessor(Type declaringType, Type propertyType, string name)
        {
            this.declaringType = declaringType;
            this.propertyType = propertyType;
            this.name = name;
        }

        public override string Name => name;

        public override Type PropertyType => propertyType;

        public override Type DeclaringType => declaringType;

        public override Type ReflectedType => declaringType;

        public override PropertyAttributes Attributes => PropertyAttributes.None;

        public override bool CanRead => false;

        public override bool CanWrite => false;

        public override MethodInfo[] GetAccessors(bool nonPublic) => Array.Empty<MethodInfo>();

        public override MethodInfo? GetGetMethod(bool nonPublic) => null;

        public override MethodInfo? GetSetMethod(bool nonPublic) => null;

        public override ParameterInfo[] GetIndexParameters() => Array.Empty<ParameterInfo>();

        public override object? GetValue(object? obj, BindingFlags invokeAttr, Binder? binder, object?[]? index, CultureInfo? culture) => null;

        public override void SetValue(object? obj, object? value, BindingFlags invokeAttr, Binder? binder, object?[]? index, CultureInfo? culture)
        {
            throw new NotSupportedException($"{declaringType.Name}.{name} has no value to set.");
        }

        public override object[] GetCustomAttributes(bool inherit) => Array.Empty<object>();

        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => Array.Empty<object>();

        public override bool IsDefined(Type attributeType, bool inherit) => false;
    }
}
