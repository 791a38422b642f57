/*
 * Two more settings holders built only from properties over backing fields. MetadataEntry pairs a
 * string key with a ReferenceKind value and carries a free-form string-to-object dictionary.
 * ScanOptions gathers switches for nested, private, interface and abstract types, a name prefix
 * and suffix, an optional base type, an optional GroupDefinition and a label. No property checks
 * its input, and nothing here reads the options, so what each switch means is up to the code that
 * consumes them. The only fields with starting values are the metadata dictionary and the label.
 * Every other reference field starts null.
 */
#nullable enable
namespace Annotations
{
    internal class MetadataEntry
    {
        private string _identifier;
        private ReferenceKind _value;
        public string Key
        {
            get =>
                this._identifier;
            set =>
                this._identifier = value;
        }
        public ReferenceKind Value
        {
            get =>
                this._value;
        set
            {
                this._value = value;
            }
        }
        /// <summary>
        /// Reads and writes the _metadata field declared further down; the field order makes no
        /// difference to how it behaves.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Metadata
        {
            get =>
                this._metadata;
        set
            {
                this._metadata = value;
            }
        }
        /// <summary>
        /// Each entry gets its own empty dictionary, so keys can be added without first assigning
        /// one. The setter swaps in the caller's dictionary as a whole rather than merging it.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> _metadata = new System.Collections.Generic.Dictionary<string, object>();
        public MetadataEntry()
        {
        }
    }
    internal class ScanOptions
    {
        private bool _includeNested;
        private bool _includePrivate;
        private bool _includeInterfaces;
        private bool _includeAbstract;
        /// <summary>
        /// Starts null, unlike _label, so a reader should not assume an empty string when no prefix
        /// was set.
        /// </summary>
        private string _namePrefix;
        private string _nameSuffix;
        private System.Type? _baseType;
        /// <summary>
        /// Holds a reference to a shared GroupDefinition, so changes made to that group also show
        /// up through this property.
        /// </summary>
        private GroupDefinition? _group;
        public bool IncludeNested
        {
            get =>
                this._includeNested;
        set
            {
                this._includeNested = value;
            }
        }
        public bool IncludePrivate
        {
            get =>
                this._includePrivate;
        set
            {
                this._includePrivate = value;
            }
        }
        public bool IncludeInterfaces
        {
            get =>
                this._includeInterfaces;
        set
            {
                this._includeInterfaces = value;
            }
        }
        public bool IncludeAbstract
        {
            get =>
                this._includeAbstract;
        set
            {
                this._includeAbstract = value;
            }
        }
        public string NamePrefix
        {
            get =>
                this._namePrefix;
        set
            {
                this._namePrefix = value;
            }
        }
        public string NameSuffix
        {
            get =>
                this._nameSuffix;
        set
            {
                this._nameSuffix = value;
            }
        }
        public System.Type? BaseType
        {
            get =>
                this._baseType;
        set
            {
                this._baseType = value;
            }
        }
        public GroupDefinition? Group
        {
            get =>
                this._group;
        set
            {
                this._group = value;
            }
        }
        public string Label
        {
            get =>
                this._label;
        set
            {
                this._label = value;
            }
        }
        /// <summary>
        /// Starts as an empty string, so Label is never null unless a caller sets it to null.
        /// </summary>
        private string _label = string.Empty;
        public ScanOptions()
        {
        }
    }
}
