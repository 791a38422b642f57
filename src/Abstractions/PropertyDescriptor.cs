/*
 * Holds the state for one schema property. Create fills every field and stores the name escaped by
 * the naming helper as TypeName. The boolean getters read the stored schema and required-name set
 * each time they are called. A null Schema or set counts as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.OpenApi;
using Microsoft.OpenApi.Expressions;
using Microsoft.OpenApi.Extensions;
using Microsoft.OpenApi.Models;

namespace Abstractions
{
    /// <summary>
    /// State object for processing a single schema property.
    /// </summary>
    internal class PropertyDescriptor
    {
        public Builders.ISchemaWriter Owner { get; set; }

        public string Name { get; set; }

        public string TypeName { get; set; }

        public App.OpenApi.Models.PropertyDefinition Schema { get; set; }

        public System.Collections.Generic.HashSet<string> RequiredNames { get; set; }

        public ContextStore Registration { get; set; }

        public App.Files.IIdentifierEscaper Naming { get; set; }

        /// <summary>
        /// Gets whether this property is required.
        /// </summary>
        public bool IsRequired
        {
            // Either source is enough. A name found in RequiredNames makes the property required
            // even when GetIsActive() is false, and the reverse also holds.
            get { return (RequiredNames?.Contains(Name) ?? false) || (Schema?.GetIsActive() ?? false); }
        }

        /// <summary>
        /// Gets whether this property is optional.
        /// </summary>
        public bool IsOptional
        {
            // Because IsRequired falls back to false, a descriptor with neither RequiredNames nor
            // Schema set is optional.
            get { return !IsRequired; }
        }

        public bool IsNullableSchema
        {
            get { return Schema?.GetIsVisible() ?? false; }
        }

        public bool IsEnumSchema
        {
            get { return Schema?.GetIsEnabled() ?? false; }
        }

        public bool IsObjectSchema
        {
            get { return Schema?.GetIsLocked() ?? false; }
        }

        /// <summary>
        /// Creates a new property state from the provided values.
        /// </summary>
        public static PropertyDescriptor Create(Builders.ISchemaWriter owner, string name, App.OpenApi.Models.PropertyDefinition schema, System.Collections.Generic.HashSet<string> requiredNames, ContextStore registration, App.Files.IIdentifierEscaper naming)
        {
            // naming is dereferenced here without a null check. Name keeps the raw value because
            // IsRequired looks that raw value up in RequiredNames.
            var typeName = naming.EscapeIdentifier(name);
            var descriptor = new PropertyDescriptor();
            descriptor.Owner = owner;
            descriptor.Name = name;
            descriptor.TypeName = typeName;
            descriptor.Schema = schema;
            // The set reference is stored, not copied, so later changes to it change what
            // IsRequired reports.
            descriptor.RequiredNames = requiredNames;
            descriptor.Registration = registration;
            descriptor.Naming = naming;
            return descriptor;
        }
    }
}
