using System.Collections.Generic;

namespace App.OpenApi.Models
{
    /// <summary>
    /// Mutable holder for one schema. Each accessor only stores or returns its field, so nothing is
    /// validated, copied or defaulted on set. Reference-typed parts stay shared with whoever passed
    /// them in.
    /// </summary>
    internal partial class SchemaDefinition
    {
        private SchemaKind paging;

        /// <summary>
        /// Null means no value type was set, which is kept apart from every enum member.
        /// </summary>
        private SchemaValueType? range;

        private bool isEnabled;

        private FormatFacet filter;

        private ArrayConstraints resultItem;

        private ObjectSchema report;

        private ReferenceInfo grouping;

        private Annotation exportFormat;

        private CompositionSchema pageInfo;

        private PrimitiveSchema schema;

        private SchemaContext sorting;

        private bool isLocked;

        private FacetKind permission;

        private bool includeTotals;

        private bool includeHidden;

        /// <summary>
        /// label has no initializer, so GetLabel returns null until it is set, unlike SourceName
        /// and DisplayName.
        /// </summary>
        private string label;

        private bool isDirty;

        /// <summary>
        /// Both names start as empty strings rather than null, so they can be compared or
        /// concatenated without a null check unless a setter later passes null.
        /// </summary>
        public string SourceName { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public SchemaKind GetPaging()
        {
            return paging;
        }

        public void SetPaging(SchemaKind value)
        {
            paging = value;
        }

        public SchemaValueType? GetRange()
        {
            return range;
        }

        public void SetRange(SchemaValueType? value)
        {
            range = value;
        }

        /// <summary>
        /// Unlike the names, Tags starts null, so check it before enumerating.
        /// </summary>
        public List<string> Tags { get; set; }

        public bool GetIsEnabled()
        {
            return isEnabled;
        }

        public void SetIsEnabled(bool value)
        {
            isEnabled = value;
        }

        public FormatFacet GetFilter()
        {
            return filter;
        }

        public void SetFilter(FormatFacet value)
        {
            filter = value;
        }

        /// <summary>
        /// The returned ArrayConstraints can lead back to a SchemaDefinition through GetOptions.
        /// Code walking nested schemas must expect recursion, and a cycle if the same instance is
        /// reused.
        /// </summary>
        public ArrayConstraints GetResultItem()
        {
            return resultItem;
        }

        public void SetResultItem(ArrayConstraints value)
        {
            resultItem = value;
        }

        public ObjectSchema GetReport()
        {
            return report;
        }

        public void SetReport(ObjectSchema value)
        {
            report = value;
        }

        public ReferenceInfo GetGrouping()
        {
            return grouping;
        }

        public void SetGrouping(ReferenceInfo value)
        {
            grouping = value;
        }

        public Annotation GetExportFormat()
        {
            return exportFormat;
        }

        public void SetExportFormat(Annotation value)
        {
            exportFormat = value;
        }

        public CompositionSchema GetPageInfo()
        {
            return pageInfo;
        }

        public void SetPageInfo(CompositionSchema value)
        {
            pageInfo = value;
        }

        public PrimitiveSchema GetSchema()
        {
            return schema;
        }

        public void SetSchema(PrimitiveSchema value)
        {
            schema = value;
        }

        public SchemaContext GetSorting()
        {
            return sorting;
        }

        public void SetSorting(SchemaContext value)
        {
            sorting = value;
        }

        public bool GetIsLocked()
        {
            return isLocked;
        }

        public void SetIsLocked(bool value)
        {
            isLocked = value;
        }

        public FacetKind GetPermission()
        {
            return permission;
        }

        public void SetPermission(FacetKind value)
        {
            permission = value;
        }

        public bool GetIncludeTotals()
        {
            return includeTotals;
        }

        public void SetIncludeTotals(bool value)
        {
            includeTotals = value;
        }

        public bool GetIncludeHidden()
        {
            return includeHidden;
        }

        public void SetIncludeHidden(bool value)
        {
            includeHidden = value;
        }

        public string GetLabel()
        {
            return label;
        }

        public void SetLabel(string value)
        {
            label = value;
        }

        public bool GetIsDirty()
        {
            return isDirty;
        }

        public void SetIsDirty(bool value)
        {
            isDirty = value;
        }
    }
}
