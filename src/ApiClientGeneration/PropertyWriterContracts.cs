using System.Collections.Generic;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    /// <summary>
    /// Writes properties whose schema is an alias (AliasPropertyWriter).
    /// </summary>
    internal interface IAliasPropertyHandler
    {
        bool IsAliasProperty(PropertyDefinition schema);

        void WriteAliasProperty(ISchemaWriter builder, string propertyName, PropertyDefinition schema, IDictionary<string, (string, TypeDescriptor)> aliasTypes, IDictionary<string, ITypeReference> aliasTypeReferences, HashSet<string> aliasTypeReferencesSet);
    }

    /// <summary>
    /// Writes expandable properties, "string | Type" with its deleted variant (ExpandablePropertyWriter).
    /// </summary>
    internal interface IExpandablePropertyWriter
    {
        bool IsExpandableProperty(PropertyDefinition property);

        void WriteExpandableProperty(ISchemaWriter tsInterface, string propertyName, PropertyDefinition property, IDictionary<string, ITypeReference> extractedTypes, IDictionary<string, (string Item1, TypeDescriptor Item2)> unionTypes, IDictionary<string, (string Item1, TypeDescriptor Item2)> aliasTypes, IDictionary<string, ITypeReference> typeReferences, HashSet<string> usedTypeNames);
    }

    /// <summary>
    /// Writes properties whose schema is a primitive (PrimitivePropertyConfigurator).
    /// </summary>
    internal interface PropertyConventionBase
    {
        bool IsPrimitiveProperty(PropertyDefinition property);

        void ConfigurePrimitiveProperty(ISchemaWriter writer, string propertyName, PropertyDefinition property);
    }

    /// <summary>
    /// Writes properties whose schema is a union (UnionTypeWriter).
    /// </summary>
    internal interface IUnionWriter
    {
        bool IsUnionProperty(PropertyDefinition property);

        void WriteUnionProperty(ISchemaWriter writer, string propertyName, PropertyDefinition property, IDictionary<string, ITypeReference> typeReferences, IDictionary<string, (string, TypeDescriptor)> unionTypes, IDictionary<string, ITypeReference> unionReferences, HashSet<string> writtenUnions);
    }

    /// <summary>
    /// Writes dictionary-typed properties (DictionaryPropertyEmitter).
    /// </summary>
    internal interface IPropertyEmitter
    {
        bool IsNullableProperty(PropertyDefinition propertyProperty);

        void EmitDictionaryProperty(ISchemaWriter builder, string propertyName, PropertyDefinition propertyProperty, IDictionary<string, ITypeReference> typeReferences, IDictionary<string, (string, TypeDescriptor)> unionTypes, IDictionary<string, (string, TypeDescriptor)> aliasTypes, IReferenceResolver referenceResolver, HashSet<string> processedUnionTypes, HashSet<string> processedAliasTypes, HashSet<string> processedDictionaryTypes);
    }
}
