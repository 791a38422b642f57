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
        public IDefaultValueBuilder WithTag(
            string value)
        {
            _builder.SetNameSuffix(value);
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
            _builder.SetTableName(PathExtensions.CombinePath(_builder.GetTableName(), typeName));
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
            _builder.SetDatabaseGeneratedOption(value);
            return this;
        }
    }
}
