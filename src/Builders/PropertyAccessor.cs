#nullable enable
using System;
using App.PropertyTracking;

namespace Builders
{
    /// <summary>
    /// A property that exists only in the document model: it names a member of type propertyType on
    /// declaringType. It has no accessors and holds no value.
    /// </summary>
    internal class PropertyAccessor : DeclaredProperty
    {
        private readonly Type propertyType;

        public PropertyAccessor(Type declaringType, Type propertyType, string name)
            : base(declaringType, name, null)
        {
            this.propertyType = propertyType;
        }

        public override Type PropertyType => propertyType;
    }
}
