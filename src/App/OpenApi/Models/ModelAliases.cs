/*
 * Gives each part of the schema model several property names over one backing field or member, so
 * code written with either set of names reads and writes the same storage. Every alias is a plain
 * get and set, with no check or conversion. A write through any name changes what its siblings
 * return. Lists and dictionaries come back as the same instance, so adding to Required also adds
 * to RequiredProperties. A few members, such as Pattern or AllowsAny, are plain auto-properties
 * with storage of their own.
 */
using System.Collections.Generic;

namespace App.OpenApi.Models
{
    // The names that the readers and builders of the schema model use for the fields of each
    // part. Every name reads and writes the field it stands for, so both vocabularies see the same
    // data.

    internal partial class ObjectSchema
    {
        /// <summary>
        /// Properties and RegularProperties are one dictionary: replacing it through one name
        /// replaces it for the other.
        /// </summary>
        public Dictionary<string, PropertyDefinition> Properties { get => ColumnFormats; set => ColumnFormats = value; }
        public Dictionary<string, PropertyDefinition> RegularProperties { get => ColumnFormats; set => ColumnFormats = value; }
        /// <summary>
        /// Required, RequiredProperties and RequiredPropertyNames all hold HiddenColumns; setting
        /// Required to a list of "id" and "name" makes RequiredPropertyNames.Count read 2.
        /// </summary>
        public List<string> Required { get => HiddenColumns; set => HiddenColumns = value; }
        public List<string> RequiredProperties { get => HiddenColumns; set => HiddenColumns = value; }
        public List<string> RequiredPropertyNames { get => HiddenColumns; set => HiddenColumns = value; }
        /// <summary>The allOf bases, by reference path.</summary>
        public List<string> AllOf { get => ColumnOrder; set => ColumnOrder = value; }
        /// <summary>
        /// AllOfTypePaths, BaseReferences and Extends are further names for ColumnOrder, so the
        /// same paths show under all four.
        /// </summary>
        public List<string> AllOfTypePaths { get => ColumnOrder; set => ColumnOrder = value; }
        public List<string> BaseReferences { get => ColumnOrder; set => ColumnOrder = value; }
        public List<string> Extends { get => ColumnOrder; set => ColumnOrder = value; }
        /// <summary>
        /// The bool? keeps three states in isPublished: null, true and false each come back as set.
        /// </summary>
        public bool? AdditionalPropertiesAllowed { get => isPublished; set => isPublished = value; }
        /// <summary>
        /// Kept in category, apart from the flag above, so either can be set without the other.
        /// </summary>
        public string AdditionalPropertiesType { get => category; set => category = value; }
        /// <summary>
        /// No bound is checked here: MinProperties may be set above MaxProperties, and both read
        /// null until set.
        /// </summary>
        public int? MinProperties { get => pageSize; set => pageSize = value; }
        public int? MaxProperties { get => rowCount; set => rowCount = value; }
        /// <summary>
        /// Default and DefaultValue share tag; a write through either replaces the value for both.
        /// </summary>
        public object Default { get => tag; set => tag = value; }
        public object DefaultValue { get => tag; set => tag = value; }
        /// <summary>
        /// Both read isFrozen, so setting IsNullable to false also makes Nullable false.
        /// </summary>
        public bool Nullable { get => isFrozen; set => isFrozen = value; }
        public bool IsNullable { get => isFrozen; set => isFrozen = value; }
        /// <summary>
        /// The property has the same name as its type and is stored in threshold.
        /// </summary>
        public DiscriminatorInfo DiscriminatorInfo { get => threshold; set => threshold = value; }
    }

    internal partial class ArrayConstraints
    {
        /// <summary>
        /// ItemTypeName and ElementType share code, while ItemType and ItemSchema share options;
        /// name and definition are separate fields, so setting one does not fill in the other.
        /// </summary>
        public string ItemTypeName { get => code; set => code = value; }
        public string ElementType { get => code; set => code = value; }
        public SchemaDefinition ItemType { get => options; set => options = value; }
        public SchemaDefinition ItemSchema { get => options; set => options = value; }
        /// <summary>
        /// Nullable and IsNullable are one flag, isActive.
        /// </summary>
        public bool Nullable { get => isActive; set => isActive = value; }
        public bool IsNullable { get => isActive; set => isActive = value; }
        /// <summary>
        /// MinItems and MaxItems go to sortOrder and width with no range check.
        /// </summary>
        public int? MinItems { get => sortOrder; set => sortOrder = value; }
        public int? MaxItems { get => width; set => width = value; }
        /// <summary>
        /// UniqueItems and IsUniqueItems are one nullable flag in isVisible.
        /// </summary>
        public bool? UniqueItems { get => isVisible; set => isVisible = value; }
        public bool? IsUniqueItems { get => isVisible; set => isVisible = value; }
        public object Default { get => defaultValue; set => defaultValue = value; }
        public object DefaultValue { get => defaultValue; set => defaultValue = value; }
        /// <summary>
        /// Both names are strings over format.
        /// </summary>
        public string DictionaryValueTypeName { get => format; set => format = value; }
        public string DictionaryValueType { get => format; set => format = value; }
    }

    internal partial class SchemaContext
    {
        /// <summary>
        /// Each member here has its own field, so no two members of SchemaContext share storage.
        /// </summary>
        public string? KeyType { get => _name; set => _name = value; }
        public string? ValueTypeName { get => _description; set => _description = value; }
        public bool Nullable { get => _isRequired; set => _isRequired = value; }
        public string? Description { get => _location; set => _location = value; }
        public SchemaDefinition? ValueType { get => _schema; set => _schema = value; }
        public SchemaDefinition? KeyTypeDefinition { get => _itemSchema; set => _itemSchema = value; }
    }

    internal partial class CompositionSchema
    {
        /// <summary>
        /// Four names for the string list in names; an entry added through Types also shows through
        /// References.
        /// </summary>
        public List<string> TypePaths { get => names; set => names = value; }
        public List<string> MemberTypeNames { get => names; set => names = value; }
        public List<string> Types { get => names; set => names = value; }
        public List<string> References { get => names; set => names = value; }
        /// <summary>
        /// ResolvedTypes and Members share entries; ResolvedTypeNames, Variants and
        /// InlineDefinitions share metadataList, which holds definitions.
        /// </summary>
        public List<CompositeMemberInfo> ResolvedTypes { get => entries; set => entries = value; }
        public List<CompositeMemberInfo> Members { get => entries; set => entries = value; }
        public List<SchemaDefinition> ResolvedTypeNames { get => metadataList; set => metadataList = value; }
        public List<SchemaDefinition> Variants { get => metadataList; set => metadataList = value; }
        public List<SchemaDefinition> InlineDefinitions { get => metadataList; set => metadataList = value; }
        /// <summary>
        /// Kind and CompositionType are one UnionKind in layout.
        /// </summary>
        public UnionKind Kind { get => layout; set => layout = value; }
        public UnionKind CompositionType { get => layout; set => layout = value; }
        /// <summary>
        /// Nullable and IsNullable share isClosed.
        /// </summary>
        public bool Nullable { get => isClosed; set => isClosed = value; }
        public bool IsNullable { get => isClosed; set => isClosed = value; }
        public string Description { get => caption; set => caption = value; }
        public object Default { get => extra; set => extra = value; }
        public DiscriminatorInfo Discriminator { get => contract; set => contract = value; }
    }

    internal partial class ReferenceInfo
    {
        /// <summary>
        /// Path and ReferenceString are one string in key; TargetName is kept apart in path, so the
        /// two can differ.
        /// </summary>
        public string Path { get => key; set => key = value; }
        public string ReferenceString { get => key; set => key = value; }
        public string TargetName { get => path; set => path = value; }
        public ReferenceKind Kind { get => header; set => header = value; }
        public bool Nullable { get => isCached; set => isCached = value; }
        /// <summary>
        /// ReferencedType and TargetSchema are one definition in metadata; setting it changes
        /// neither Path nor TargetName.
        /// </summary>
        public SchemaDefinition ReferencedType { get => metadata; set => metadata = value; }
        public SchemaDefinition TargetSchema { get => metadata; set => metadata = value; }
    }

    internal partial class Annotation
    {
        /// <summary>
        /// Kind and Description forward to section and prefix; the two flags below have storage of
        /// their own.
        /// </summary>
        public AnnotationKind Kind { get => section; set => section = value; }
        public string Description { get => prefix; set => prefix = value; }
        public bool AllowsAny { get; set; }
        public bool IsUnreferenced { get; set; }
    }

    internal partial class PrimitiveSchema
    {
        /// <summary>
        /// Type, Nullable and Description each forward to one field: name, isNullable and format.
        /// </summary>
        public string Type { get => name; set => name = value; }
        public bool Nullable { get => isNullable; set => isNullable = value; }
        public string Description { get => format; set => format = value; }
    }

    internal partial class FormatFacet
    {
        /// <summary>The format name, for example "binary".</summary>
        public string Value { get => name; set => name = value; }
    }

    internal partial class CompositeMemberInfo
    {
        /// <summary>
        /// In the setter, plain value is the incoming argument, so this.value is needed to name the
        /// field; the getter has no argument and reads the field directly.
        /// </summary>
        public string Reference { get => value; set => this.value = value; }
        public string ReferenceString { get => value; set => this.value = value; }
        /// <summary>
        /// TypeName and ReferencedTypeName share name; Definition and ReferencedType share
        /// metadata.
        /// </summary>
        public string TypeName { get => name; set => name = value; }
        public string ReferencedTypeName { get => name; set => name = value; }
        public SchemaDefinition Definition { get => metadata; set => metadata = value; }
        public SchemaDefinition ReferencedType { get => metadata; set => metadata = value; }
    }

    internal partial class DiscriminatorInfo
    {
        /// <summary>
        /// Mapping hands out the _extensions instance itself, so entries added through Mapping are
        /// in _extensions.
        /// </summary>
        public string? PropertyName { get => Summary; set => Summary = value; }
        public Dictionary<string, string> Mapping { get => _extensions; set => _extensions = value; }
    }
}

namespace App.OpenApi.Models
{
    internal partial class PropertyDefinition
    {
        /// <summary>
        /// Kept in isActive, apart from the nullable flags, so a property can be both required and
        /// nullable.
        /// </summary>
        public bool IsRequired { get => isActive; set => isActive = value; }
        /// <summary>
        /// Nullable and IsNullable share isVisible.
        /// </summary>
        public bool Nullable { get => isVisible; set => isVisible = value; }
        public bool IsNullable { get => isVisible; set => isVisible = value; }
        public bool IsExpandable { get => isDefault; set => isDefault = value; }
        /// <summary>
        /// Default and DefaultValue share payload.
        /// </summary>
        public object Default { get => payload; set => payload = value; }
        public object DefaultValue { get => payload; set => payload = value; }
        public string Description { get => code; set => code = value; }
        public string Format { get => label; set => label = value; }
        /// <summary>
        /// IsArray and IsDictionary are separate fields, and nothing here stops both from being
        /// true.
        /// </summary>
        public bool IsArray { get => isEnabled; set => isEnabled = value; }
        public bool IsDictionary { get => isLocked; set => isLocked = value; }
        /// <summary>The property's type name; ItemType is the definition it links to.</summary>
        public string TypeName { get => title; set => title = value; }
        /// <summary>
        /// ItemTypeName, Type and Title also hold title: setting TypeName to "Pet" and then
        /// ItemTypeName to "Tag" leaves all four reading "Tag".
        /// </summary>
        public string ItemTypeName { get => title; set => title = value; }
        public string Type { get => title; set => title = value; }
        public string Title { get => title; set => title = value; }
        /// <summary>
        /// ItemType and ResolvedType are one definition in primary.
        /// </summary>
        public SchemaDefinition ItemType { get => primary; set => primary = value; }
        public SchemaDefinition ResolvedType { get => primary; set => primary = value; }
        /// <summary>
        /// The array element's name goes to description and its definition to secondary, each under
        /// two names.
        /// </summary>
        public string ArrayItemTypeName { get => description; set => description = value; }
        public string ArrayElementTypeName { get => description; set => description = value; }
        public SchemaDefinition ArrayItemType { get => secondary; set => secondary = value; }
        public SchemaDefinition ItemRef { get => secondary; set => secondary = value; }
        /// <summary>
        /// DictionaryValueTypeName has one name over notes; DictionaryValueType and
        /// AdditionalPropertiesRef share tertiary.
        /// </summary>
        public string DictionaryValueTypeName { get => notes; set => notes = value; }
        public SchemaDefinition DictionaryValueType { get => tertiary; set => tertiary = value; }
        public SchemaDefinition AdditionalPropertiesRef { get => tertiary; set => tertiary = value; }
        public bool IsGenericWrapper { get => isHidden; set => isHidden = value; }
        public string WrapperTypeName { get => comment; set => comment = value; }
        public List<string> GenericArguments { get => tags; set => tags = value; }
        public string InlineObjectSchemaName { get => reference; set => reference = value; }
        /// <summary>
        /// Length and value bounds are stored as given, with no check that a minimum stays below
        /// its maximum.
        /// </summary>
        public int? MinLength { get => minCount; set => minCount = value; }
        public int? MaxLength { get => maxCount; set => maxCount = value; }
        public decimal? Minimum { get => minAmount; set => minAmount = value; }
        public decimal? Maximum { get => maxAmount; set => maxAmount = value; }
        /// <summary>
        /// As bool?, null stays distinct from false.
        /// </summary>
        public bool? ExclusiveMinimum { get => isApproved; set => isApproved = value; }
        public bool? ExclusiveMaximum { get => isArchived; set => isArchived = value; }
        public int? MinItems { get => startIndex; set => startIndex = value; }
        public int? MaxItems { get => endIndex; set => endIndex = value; }
        public object Example { get => extra; set => extra = value; }
        public bool IsReadOnly { get => isReadOnly; set => isReadOnly = value; }
        /// <summary>
        /// Pattern, Deprecated, IsWriteOnly, EnumValues and Discriminator are auto-properties with
        /// storage of their own.
        /// </summary>
        public string Pattern { get; set; }
        public bool Deprecated { get; set; }
        /// <summary>
        /// IsDeprecated goes through the Deprecated property, so both read and write its storage.
        /// </summary>
        public bool IsDeprecated { get => Deprecated; set => Deprecated = value; }
        public bool IsWriteOnly { get; set; }
        public List<Microsoft.OpenApi.Any.IOpenApiAny> EnumValues { get; set; }
        public DiscriminatorInfo Discriminator { get; set; }
    }

    internal partial class ResponseEntry
    {
        public SchemaDefinition Schema { get => _schemaType; set => _schemaType = value; }
        public string Type { get => _name; set => _name = value; }
        /// <summary>An empty response, with no content.</summary>
        public bool IsVoid { get => _isReadOnly; set => _isReadOnly = value; }
        /// <summary>
        /// These forward to the members Example and ItemType, not to fields, so what those do on
        /// get and set applies here too.
        /// </summary>
        public string? ArrayItemTypeName { get => Example; set => Example = value; }
        public SchemaDefinition? ArrayItemType { get => ItemType; set => ItemType = value; }
    }

    internal partial class ResponseResult
    {
        /// <summary>
        /// TypeInfo holds the ResponseEntry in _schema; IsOptional forwards to _isFlagged.
        /// </summary>
        public ResponseEntry TypeInfo { get => _schema; set => _schema = value; }
        public bool IsOptional { get => _isFlagged; set => _isFlagged = value; }
    }
}
