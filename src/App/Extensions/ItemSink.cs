#nullable enable
using System;
using System.Linq;
using System.Reflection;
using Builders;

namespace App.Extensions
{
    /// <summary>
    /// The type of one entry of a document: it stands for the wrapped type (a CLR type or an
    /// ItemOptions placeholder) and carries the entry's settings (its ItemResolution).
    /// </summary>
    internal class ItemSink : TypeDelegator
    {
        public ItemSink(Type underlyingType) : base(underlyingType)
        {
            UnderlyingType = underlyingType;
        }

        /// <summary>The wrapped type.</summary>
        public Type UnderlyingType { get; }

        /// <summary>The settings of the entry this type belongs to.</summary>
        public ItemResolution? Resolution { get; set; }

        /// <summary>The name a naming rule gave the entry (its column name), else the wrapped type's.</summary>
        public override string Name => string.IsNullOrEmpty(Resolution?.GetColumnName()) ? UnderlyingType.Name : Resolution!.GetColumnName();

        public override string? FullName => UnderlyingType.FullName;

        /// <summary>
        /// The folder a path rule gave the entry (its table name, "/types/models/"), read as the
        /// namespace "types.models"; else the wrapped type's namespace.
        /// </summary>
        public override string? Namespace => Resolution?.HasTableName() == true ? Resolution.GetTableName()?.Trim('/').Replace('/', '.') : UnderlyingType.Namespace;

        /// <summary>A collection entry (List of an entry) answers as the generic type it wraps.</summary>
        public override bool IsGenericType => UnderlyingType.IsGenericType;

        public override bool IsGenericTypeDefinition => UnderlyingType.IsGenericTypeDefinition;

        public override bool IsConstructedGenericType => UnderlyingType.IsConstructedGenericType;

        public override Type GetGenericTypeDefinition() => UnderlyingType.GetGenericTypeDefinition();

        public override Type[] GetGenericArguments() => UnderlyingType.GetGenericArguments();

        public override bool Equals(object? o) => ReferenceEquals(this, o);

        public override bool Equals(Type? o) => ReferenceEquals(this, o);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => UnderlyingType.ToString();

        /// <summary>True for an entry registered by name only (its wrapped type is a placeholder).</summary>
        private bool IsSynthetic => UnderlyingType is ItemOptions && Resolution != null;

        /// <summary>A synthetic entry is an enum when it was registered as one.</summary>
        public override bool IsEnum => IsSynthetic ? Resolution!.GetIsStored() : UnderlyingType.IsEnum;

        protected override bool IsValueTypeImpl() => IsSynthetic ? IsEnum : UnderlyingType.IsValueType;

        /// <summary>A synthetic entry registered as an interface reports the interface flag.</summary>
        protected override TypeAttributes GetAttributeFlagsImpl()
        {
            var flags = base.GetAttributeFlagsImpl();
            if (IsSynthetic && Resolution!.GetIsEnumerable())
            {
                flags = (flags & ~TypeAttributes.ClassSemanticsMask) | TypeAttributes.Interface | TypeAttributes.Abstract;
            }
            return flags;
        }

        /// <summary>The base type set on the entry, else the wrapped type's.</summary>
        public override Type? BaseType => Resolution?.GetBaseType() ?? (IsSynthetic && IsEnum ? typeof(Enum) : UnderlyingType.BaseType);

        /// <summary>
        /// The properties declared on the entry (typed ones, then those given by a type name, then
        /// those given by a template), then the wrapped type's own.
        /// </summary>
        public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
        {
            if (Resolution == null)
            {
                return UnderlyingType.GetProperties(bindingAttr);
            }
            return Resolution.PropertyMappings.Select(b => b.GetProperty())
                .Concat(Resolution.ColumnMappings.Select(c => c.GetProperty()))
                .Concat(Resolution.TableMappings.Select(t => t.GetProperty()))
                .Concat(UnderlyingType.GetProperties(bindingAttr))
                .ToArray();
        }

        /// <summary>The interfaces added to the entry, then the wrapped type's own.</summary>
        public override Type[] GetInterfaces()
        {
            var added = Resolution?.GetKeyTypes() ?? new System.Collections.Generic.List<Type>();
            return added.Concat(UnderlyingType.GetInterfaces()).ToArray();
        }
    }

    /// <summary>
    /// Placeholder type of an entry registered by name only (no CLR type). IsEnabled marks a type
    /// that is referenced by its full name and not generated.
    /// </summary>
    internal class ItemOptions : TypeDelegator
    {
        private readonly string? name;
        private readonly string? @namespace;

        public ItemOptions(string? name, string? @namespace, bool isEnabled) : base(typeof(object))
        {
            this.name = name;
            this.@namespace = @namespace;
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; }

        /// <summary>The entry this placeholder stands for, once bound.</summary>
        public ItemResolution? Resolution { get; private set; }

        public void Bind(ItemResolution resolution)
        {
            Resolution = resolution;
        }

        public override string Name => name ?? string.Empty;

        public override string? Namespace => string.IsNullOrEmpty(@namespace) ? null : @namespace;

        public override string? FullName => Namespace == null ? Name : Namespace + "." + Name;

        public override Type? BaseType => null;

        public override bool Equals(object? o) => ReferenceEquals(this, o);

        public override bool Equals(Type? o) => ReferenceEquals(this, o);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => FullName ?? string.Empty;
    }
}
