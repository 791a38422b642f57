/*
 * Wraps one ItemResolution behind many type and interface roles. It exposes the resolution
 * read-only as Source, next to a replaceable string-keyed metadata dictionary. PropertyMapper
 * casts references to this type to reach the wrapped source.
 */
using System.Collections.Generic;
using App.CodegenRules;
using App.OpenApi.Filters;
using Builders;
namespace Configuration
{
    internal class RecordWrapper : ClassDefinitionResult, ITypeReference, IPropertyBag, EnumDefinitionResult, IRecordSource, IValueHolder, IImplementation, IVersioned, IDisplayable, ArrayReference, CodeTypeReference
    {
        private readonly ItemResolution source;
        /// <summary>
        /// Starts empty. The Metadata setter stores the caller's dictionary itself.
        /// </summary>
        private IDictionary<string, object> properties = new Dictionary<string, object>();

        public RecordWrapper(ItemResolution source)
        {
            this.source = source;
        }

        public ItemResolution Source
        {
            get { return source; }
        }

        public IDictionary<string, object> Metadata
        {
            get { return properties; }
            set { properties = value; }
        }
    }
}
