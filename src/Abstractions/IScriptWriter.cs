/*
 * Bundles a SchemaDefinition with seven other values that callers set and read through plain
 * get/set pairs, and derives a display name, a summary and a set of status checks from that
 * record. Nothing is cached: DisplayName, Summary and the Is* checks reflect whatever record and
 * key are set when they are read.
 */
using App.CodegenRules;
using App.OpenApi.Models;
using Builders;

namespace Abstractions
{
    internal class IScriptWriter
    {
        /// <summary>
        /// The record drives every derived member below; it may be null, and each reader guards
        /// against that with ?. before using it.
        /// </summary>
        private SchemaDefinition record;
        private Builders.ITypeReference resolver;
        private Endpoint transport;
        private TypeDescriptor formatter;
        private IValueHolder provider;
        private System.Type payloadType;
        /// <summary>
        /// Key takes precedence over the record's SourceName in DisplayName even when it is an
        /// empty string, since only null falls through.
        /// </summary>
        private string key;
        private ExtensionResult options;

        public SchemaDefinition Record
        {
            get { return record; }
            set { record = value; }
        }

        public Builders.ITypeReference GetResolver()
        {
            return resolver;
        }

        public void SetResolver(Builders.ITypeReference value)
        {
            resolver = value;
        }

        public Endpoint GetTransport()
        {
            return transport;
        }

        public void SetTransport(Endpoint value)
        {
            transport = value;
        }

        public TypeDescriptor GetFormatter()
        {
            return formatter;
        }

        public void SetFormatter(TypeDescriptor value)
        {
            formatter = value;
        }

        public IValueHolder GetProvider()
        {
            return provider;
        }

        public void SetProvider(IValueHolder value)
        {
            provider = value;
        }

        public System.Type GetPayloadType()
        {
            return payloadType;
        }

        public void SetPayloadType(System.Type value)
        {
            payloadType = value;
        }

        public string GetKey()
        {
            return key;
        }

        public void SetKey(string value)
        {
            key = value;
        }

        public ExtensionResult GetOptions()
        {
            return options;
        }

        public void SetOptions(ExtensionResult value)
        {
            options = value;
        }

        /// <summary>
        /// Example: key null and record SourceName "Pet" gives "Pet"; key "pet" gives "pet"
        /// whatever the record holds; key and record both null gives an empty string.
        /// </summary>
        public string DisplayName
        {
            get { return GetKey() ?? Record?.SourceName ?? string.Empty; }
        }
        /// <summary>
        /// Uses the record's own DisplayName rather than this class's DisplayName, so Key has no
        /// effect here.
        /// </summary>
        public string Summary
        {
            get { return Record?.DisplayName ?? string.Empty; }
        }
        public SchemaKind GetStatus()
        {
            // Status is read from the record's GetKind result, and is Unknown when no record is
            // set.
            return Record?.GetKind() ?? SchemaKind.Unknown;
        }
        /// <summary>
        /// Each Is* check compares the current status to one SchemaKind member: this one to
        /// Primitive, the following ones in order to ConstrainedPrimitive, Enumeration, Array,
        /// Object, Union and Intersection.
        /// </summary>
        public bool IsCompleted()
        {
            return GetStatus() == SchemaKind.Primitive;
        }
        public bool IsQueued()
        {
            return GetStatus() == SchemaKind.ConstrainedPrimitive;
        }
        public bool IsRunning()
        {
            return GetStatus() == SchemaKind.Enumeration;
        }
        public bool IsFailed()
        {
            return GetStatus() == SchemaKind.Array;
        }
        public bool IsCanceled()
        {
            return GetStatus() == SchemaKind.Object;
        }
        public bool IsPaused()
        {
            return GetStatus() == SchemaKind.Union;
        }
        /// <summary>
        /// Status is read again on every call, so assigning a different Record changes these
        /// results with no other update.
        /// </summary>
        public bool IsPending()
        {
            return GetStatus() == SchemaKind.Intersection;
        }

    }

}
