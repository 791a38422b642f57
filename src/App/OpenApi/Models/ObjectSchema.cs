/*
 * Holds settings for the schema that SchemaDefinition stores as objectType: scalar fields behind
 * Get/Set pairs, plus column collections exposed as settable properties. The Get/Set methods only
 * copy values and references, with no checks.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    internal partial class ObjectSchema
    {
        private bool? isPublished;

        private string category;

        private int? pageSize;

        private int? rowCount;

        private object tag;

        private bool isFrozen;

        private DiscriminatorInfo threshold;

        private string footer;

        /// <summary>
        /// Starts empty and uses the default comparer for string keys, which is ordinal and
        /// case-sensitive, so keys that differ only in case are separate entries; Add with a
        /// repeated key throws, while the indexer overwrites the entry.
        /// </summary>
        public Dictionary<string, PropertyDefinition> ColumnFormats { get; set; } = new Dictionary<string, PropertyDefinition>();

        /// <summary>
        /// Nothing ties HiddenColumns or ColumnOrder to the keys of ColumnFormats, and both lists
        /// accept duplicates.
        /// </summary>
        public List<string> HiddenColumns { get; set; } = new List<string>();

        public bool? GetIsPublished()
        {
            return isPublished;
        }

        public void SetIsPublished(bool? value)
        {
            isPublished = value;
        }

        public string GetCategory()
        {
            return category;
        }

        public void SetCategory(string value)
        {
            category = value;
        }

        public int? GetPageSize()
        {
            return pageSize;
        }

        public void SetPageSize(int? value)
        {
            pageSize = value;
        }

        public int? GetRowCount()
        {
            return rowCount;
        }

        public void SetRowCount(int? value)
        {
            rowCount = value;
        }

        public object GetTag()
        {
            return tag;
        }

        public void SetTag(object value)
        {
            tag = value;
        }

        public bool GetIsFrozen()
        {
            return isFrozen;
        }

        public void SetIsFrozen(bool value)
        {
            isFrozen = value;
        }

        public DiscriminatorInfo GetThreshold()
        {
            return threshold;
        }

        public void SetThreshold(DiscriminatorInfo value)
        {
            threshold = value;
        }

        public List<string> ColumnOrder { get; set; } = new List<string>();

        public string GetFooter()
        {
            return footer;
        }

        public void SetFooter(string value)
        {
            footer = value;
        }

        /// <summary>
        /// Unlike the three collections above, Notes has no initializer and is null until it is
        /// set.
        /// </summary>
        public List<string> Notes { get; set; }
    }
}
