using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using App.OpenApi.Filters;
using Builders;
using Configuration;
namespace App.PropertyTracking
{
    /// <summary>
    /// Adds implemented interfaces to a resolved item.
    /// </summary>
    internal class InterfaceListBuilder : global::Builders.IInterfaceBuilder
    {
        private readonly ItemResolution _builder;
        /// <summary>
        /// Initializes a new instance of the <see cref="InterfaceListBuilder"/> class.
        /// </summary>
        /// <param name="builder">The resolved item to add interfaces to.</param>
        public InterfaceListBuilder(
            ItemResolution builder)
        {
            _builder = builder;
        }
        /// <summary>
        /// Adds the specified interfaces.
        /// </summary>
        /// <param name="interfaces">The interfaces to add.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IInterfaceBuilder IncludeInterfaces(
            params IImplementation[] interfaces)
        {
            foreach (var interfaceType in interfaces)
            {
                AddInterface(interfaceType);
            }
            return this;
        }
        /// <summary>
        /// Adds an interface to the resolved item.
        /// </summary>
        /// <param name="interfaceType">The interface to add.</param>
        private void AddInterface(
            IImplementation interfaceType)
        {
            _builder.GetKeyTypes().Add((global::System.Type)((RecordWrapper)(object)interfaceType).Source.Relationship);
        }
    }
}
