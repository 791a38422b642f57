using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using App.Extensions;
using Builders;
namespace App.PropertyTracking
{
    /// <summary>
    /// Builder for configuring the default value of a resolved item.
    /// </summary>
    internal class DefaultValueBuilder : global::Builders.IDefaultValueBuilder, global::Builders.IFluentBuilder<global::Builders.IDefaultValueBuilder>
    {
        private readonly ItemResolution _builder;
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultValueBuilder"/> class.
        /// </summary>
        /// <param name="builder">The resolved item to configure.</param>
        public DefaultValueBuilder(
            ItemResolution builder)
        {
            _builder = builder;
        }
        /// <summary>
        /// Sets the default value from its text.
        /// </summary>
        /// <param name="value">The default value.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IDefaultValueBuilder WithValue(
            string value)
        {
            _builder.SetDefault(value);
            return this;
        }
        /// <summary>
        /// Appends the specified name to the item's type name.
        /// </summary>
        /// <param name="typeName">The type name to append.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IDefaultValueBuilder WithTypeName(
            string typeName)
        {
            _builder.TypeName = PathExtensions.CombinePath(_builder.TypeName, typeName);
            return this;
        }
        /// <summary>
        /// Sets the default value.
        /// </summary>
        /// <param name="value">The default value.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IDefaultValueBuilder WithDefault(
            DefaultValue value)
        {
            _builder.SetDefault(value);
            return this;
        }
    }
}
