/*
 * Collects the parts of a composite schema: three lists (names, member entries and schema
 * definitions), a UnionKind layout, a closed flag, a caption, an untyped extra value and a
 * DiscriminatorInfo. All three lists are written through SetEntries overloads, and the argument's
 * element type alone decides which list is replaced.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class CompositionSchema
    {
        /// <summary>
        /// The three lists start empty rather than null, and getters return the live list for
        /// in-place edits; a setter can still swap in null, after which the matching getter returns
        /// null.
        /// </summary>
        private List<string> names = new List<string>();
        private List<CompositeMemberInfo> entries = new List<CompositeMemberInfo>();
        private List<SchemaDefinition> metadataList = new List<SchemaDefinition>();
        private UnionKind layout;
        private bool isClosed;
        private string caption;
        private object extra;
        private DiscriminatorInfo contract;

        public List<string> GetNames()
        {
            return names;
        }

        /// <summary>
        /// Replaces names, not entries: a List&lt;string&gt; argument resolves to this overload. A
        /// bare null matches all three SetEntries overloads and will not compile without a cast.
        /// </summary>
        public void SetEntries(List<string> value)
        {
            names = value;
        }

        public List<CompositeMemberInfo> GetEntries()
        {
            return entries;
        }

        public void SetEntries(List<CompositeMemberInfo> value)
        {
            entries = value;
        }

        public List<SchemaDefinition> GetMetadataList()
        {
            return metadataList;
        }

        public void SetEntries(List<SchemaDefinition> value)
        {
            metadataList = value;
        }

        public UnionKind GetLayout()
        {
            return layout;
        }

        public void SetLayout(UnionKind value)
        {
            layout = value;
        }

        public bool GetIsClosed()
        {
            return isClosed;
        }

        public void SetIsClosed(bool value)
        {
            isClosed = value;
        }

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
            }
        }

        public object Extra
        {
            get
            {
                return extra;
            }
            set
            {
                extra = value;
            }
        }

        public DiscriminatorInfo Contract
        {
            get
            {
                return contract;
            }
            set
            {
                contract = value;
            }
        }
    }
}
