/*
 * Gives SchemaDefinition several names for each of its fields, so readers and builders that use
 * different names share one storage. It also adds SetData overloads that store a kind's data
 * according to its type. Each alias is a plain get and set with no check, and a write through any
 * name changes what its siblings return.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    /// <summary>
    /// The names that the readers and builders of the schema model use for the parts above: the
    /// type name is SourceName, the registry key is DisplayName, and each kind's data has its field.
    /// </summary>
    internal partial class SchemaDefinition
    {
        /// <summary>
        /// All four names forward to SourceName, so setting Name to "Pet" makes TypeName read
        /// "Pet".
        /// </summary>
        public string Name { get => SourceName; set => SourceName = value; }
        public string TypeName { get => SourceName; set => SourceName = value; }
        public string FullReferenceOriginal { get => SourceName; set => SourceName = value; }
        public string SchemaRef { get => SourceName; set => SourceName = value; }

        /// <summary>
        /// Seven names forward to DisplayName, so a write through StableId also changes ReferenceId
        /// and the rest.
        /// </summary>
        public string FullReference { get => DisplayName; set => DisplayName = value; }
        public string OriginalName { get => DisplayName; set => DisplayName = value; }
        public string OriginalSchemaName { get => DisplayName; set => DisplayName = value; }
        public string StableId { get => DisplayName; set => DisplayName = value; }
        public string ScriptName { get => DisplayName; set => DisplayName = value; }
        public string OriginalRef { get => DisplayName; set => DisplayName = value; }
        public string ReferenceId { get => DisplayName; set => DisplayName = value; }

        public string OwnerScriptName { get => ownerScriptName; set => ownerScriptName = value; }

        /// <summary>
        /// Kind and TypeKind share kind; FacetKind is kept apart in facetKind.
        /// </summary>
        public SchemaKind Kind { get => kind; set => kind = value; }
        public SchemaKind TypeKind { get => kind; set => kind = value; }
        public FacetKind FacetKind { get => facetKind; set => facetKind = value; }

        /// <summary>Set once a reader has visited the schema, so it is not visited twice.</summary>
        public bool IsExpanded { get => isExpanded; set => isExpanded = value; }
        /// <summary>
        /// Both names hold isExpanded, so setting AlreadyProcessed to false also clears IsExpanded.
        /// </summary>
        public bool AlreadyProcessed { get => isExpanded; set => isExpanded = value; }
        public bool IsRootType { get => isRootType; set => isRootType = value; }

        /// <summary>
        /// Each kind's data has its own field under two or three names, and nothing here ties the
        /// field that is filled to Kind.
        /// </summary>
        public ObjectSchema ObjectType { get => objectType; set => objectType = value; }
        public ObjectSchema Object { get => objectType; set => objectType = value; }
        public ArrayConstraints ArrayType { get => arrayType; set => arrayType = value; }
        public ArrayConstraints Array { get => arrayType; set => arrayType = value; }
        public SchemaContext MapType { get => dictionary; set => dictionary = value; }
        public SchemaContext Dictionary { get => dictionary; set => dictionary = value; }
        public CompositionSchema UnionType { get => composition; set => composition = value; }
        public CompositionSchema Union { get => composition; set => composition = value; }
        public CompositionSchema Composition { get => composition; set => composition = value; }
        public ReferenceInfo Reference { get => reference; set => reference = value; }
        public PrimitiveSchema Primitive { get => primitive; set => primitive = value; }
        public Annotation Annotation { get => annotation; set => annotation = value; }
        public FormatFacet Format { get => format; set => format = value; }

        /// <summary>
        /// The overload is chosen by the argument's static type: SetData(new ArrayConstraints())
        /// writes arrayType, so Array and ArrayType read it. Each overload writes one field and
        /// leaves the others as they are.
        /// </summary>
        public void SetData(ObjectSchema value) => objectType = value;
        public void SetData(ArrayConstraints value) => arrayType = value;
        public void SetData(SchemaContext value) => dictionary = value;
        public void SetData(CompositionSchema value) => composition = value;
        public void SetData(ReferenceInfo value) => reference = value;
        public void SetData(PrimitiveSchema value) => primitive = value;
        public void SetData(Annotation value) => annotation = value;
    }
}
