using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using App.Extensions;
using Builders;
using Configuration;
namespace App.PropertyTracking
{
    /// <summary>
    /// Collects a list of type arguments.
    /// </summary>
    internal class ArgumentListBuilder : global::Builders.IArgumentBuilder
    {
        private readonly global::System.Collections.Generic.List<ITypeReference> _arguments = new global::System.Collections.Generic.List<ITypeReference>();
        /// <summary>
        /// Gets the collected type arguments.
        /// </summary>
        public global::System.Collections.Generic.IReadOnlyList<ITypeReference> Arguments => _arguments;
        /// <summary>
        /// Adds a type argument.
        /// </summary>
        /// <param name="argument">The type argument to add.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IArgumentBuilder Add(
            ITypeReference argument)
        {
            _arguments.Add(argument);
            return this;
        }
        /// <summary>
        /// Adds a primitive type argument.
        /// </summary>
        /// <param name="type">The primitive type to add.</param>
        /// <returns>A builder interface for chaining additional methods.</returns>
        public IArgumentBuilder Add(
            global::System.Type type)
        {
            if (IsPrimitiveType(type))
            {
                var reference = new RecordWrapper(new ItemResolution(new global::System.Collections.Generic.List<ItemResolution>(), new ItemSink(type)));
                _arguments.Add((ITypeReference)reference);
                return this;
            }
            throw new global::System.NotSupportedException("Type '" + type.FullName + "' is not a primitive type. For custom types, use the Add(IType) overload instead. The Add(Type) overload only supports primitive types like string, int, bool, etc.");
        }
        private static bool IsPrimitiveType(
            global::System.Type type)
        {
            return type.IsPrimitive
                || type == typeof(string)
                || type == typeof(decimal)
                || type == typeof(global::System.DateTime)
                || type == typeof(global::System.DateTimeOffset)
                || type == typeof(global::System.TimeSpan)
                || type == typeof(global::System.Guid)
                || type == typeof(object);
        }
    }
}
