using System.Collections.Generic;

namespace App.OpenApi.Models
{
    /// <summary>
    /// The names that the readers and builders of the schema model use for the parts above: the
    /// type name is SourceName, the registry key is DisplayName, and each kind's data has its field.
    /// </summary>
    internal partial class SchemaDefinition
    {
        public string Name { get => SourceName; set => SourceName = value; }
        public string TypeName { get => SourceName; set => SourceName = value; }
        public string FullReferenceOriginal { get => SourceName; set => SourceName = value; }
        public string SchemaRef { get => SourceName; set => SourceName = value; }

        public string FullReference { get => DisplayName; set => DisplayName = value; }
        public string OriginalName { get => DisplayName; set => DisplayName = value; }
        public string OriginalSchemaName { get => DisplayName; set => DisplayName = value; }
        public string StableId { get => DisplayName; set => DisplayName = value; }
        public string ScriptName { get => DisplayName; set => DisplayName = value; }
        public string OriginalRef { get => DisplayName; set => DisplayName = value; }
        public string ReferenceId { get => DisplayName; set => DisplayName = value; }

        public string OwnerScriptName { get => label; set => label = value; }

        public SchemaKind Kind { get => paging; set => paging = value; }
        public SchemaKind TypeKind { get => paging; set => paging = value; }
        public FacetKind FacetKind { get => permission; set => permission = value; }

        /// <summary>Set once a reader has visited the schema, so it is not visited twice.</summary>
        public bool IsExpanded { get => isDirty; set => isDirty = value; }
        public bool AlreadyProcessed { get => isDirty; set => isDirty = value; }
        public bool IsRootType { get => includeTotals; set => includeTotals = value; }

        public ObjectSchema ObjectType { get => report; set => report = value; }
        public ObjectSchema Object { get => report; set => report = value; }
        public ArrayConstraints ArrayType { get => resultItem; set => resultItem = value; }
        public ArrayConstraints Array { get => resultItem; set => resultItem = value; }
        public SchemaContext MapType { get => sorting; set => sorting = value; }
        public SchemaContext Dictionary { get => sorting; set => sorting = value; }
        public CompositionSchema UnionType { get => pageInfo; set => pageInfo = value; }
        public CompositionSchema Union { get => pageInfo; set => pageInfo = value; }
        public CompositionSchema Composition { get => pageInfo; set => pageInfo = value; }
        public ReferenceInfo Reference { get => grouping; set => grouping = value; }
        public PrimitiveSchema Primitive { get => schema; set => schema = value; }
        public Annotation Annotation { get => exportFormat; set => exportFormat = value; }
        public FormatFacet Format { get => filter; set => filter = value; }

        public void SetData(ObjectSchema value) => report = value;
        public void SetData(ArrayConstraints value) => resultItem = value;
        public void SetData(SchemaContext value) => sorting = value;
        public void SetData(CompositionSchema value) => pageInfo = value;
        public void SetData(ReferenceInfo value) => grouping = value;
        public void SetData(PrimitiveSchema value) => schema = value;
        public void SetData(Annotation value) => exportFormat = value;
    }
}
