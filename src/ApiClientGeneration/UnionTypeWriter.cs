/*
 * Writes one member for a property whose primary schema is a union. A union already registered in
 * unionTypes is written as a $unionType placeholder. The placeholder is bound to a known type
 * reference when unionReferences has one for its name, and to the bare name otherwise, with
 * nullable properties routed through the nullable property helper. Any other union falls back to
 * its schema name.
 */
using System;
using System.Collections.Generic;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration {
  /// <summary>
  /// Writes properties whose type is a union, optionally nullable
  /// </summary>
  class UnionTypeWriter : IUnionWriter {
    private readonly INullablePropertyHelper _nullablePropertyHelper;

    /// <summary>
    /// Initializes a new instance of UnionTypeWriter
    /// </summary>
    /// <param name="nullablePropertyHelper">The helper for writing nullable properties</param>
    public UnionTypeWriter(INullablePropertyHelper nullablePropertyHelper) {
      // A null helper is rejected at construction, so the nullable branches can call it without
      // checks.
      _nullablePropertyHelper = nullablePropertyHelper ?? throw new ArgumentNullException(nameof(nullablePropertyHelper));
    }

    /// <summary>
    /// Determines whether the property refers to a resolved union schema
    /// </summary>
    public bool IsUnionProperty(PropertyDefinition property) {
      return property.GetPrimary() != null &&
             property.GetPrimary().Kind == SchemaKind.Union &&
             !string.IsNullOrEmpty(property.GetPrimary().DisplayName);
    }

    /// <summary>
    /// Writes a union property, using a known union type where one is available
    /// </summary>
    public void WriteUnionProperty(
        ISchemaWriter writer,
        string propertyName,
        PropertyDefinition property,
        IDictionary<string, ITypeReference> typeReferences,
        IDictionary<string, (string, TypeDescriptor)> unionTypes,
        IDictionary<string, ITypeReference> unionReferences,
        HashSet<string> writtenUnions) {

      // The same display-name check as IsUnionProperty, but failing with an exception rather than
      // false; the Kind is not checked again.
      if (property.GetPrimary() == null || string.IsNullOrEmpty(property.GetPrimary().DisplayName))
        throw new InvalidOperationException("Union property '" + propertyName + "' has no resolved type information.");

      SchemaDefinition unionSchema = property.GetPrimary();

      if (unionTypes.ContainsKey(unionSchema.DisplayName)) {
        (string, TypeDescriptor) unionType = unionTypes[unionSchema.DisplayName];

        // Item1 of the registered tuple is the name used both to look up a reference and as the
        // fallback placeholder name with no type arguments.
        if (unionReferences.ContainsKey(unionType.Item1)) {
          ITypeReference reference = unionReferences[unionType.Item1];

          if (property.IsNullable)
            _nullablePropertyHelper.AddInstance(writer, propertyName, "$unionType", true,
                valueWriter => valueWriter.AddPlaceholder("$unionType", reference), false, null);
          else
            writer.AddMember(propertyName, "$unionType",
                valueWriter => valueWriter.AddPlaceholder("$unionType", reference), null, false, null, null);
        } else if (property.IsNullable) {
          _nullablePropertyHelper.AddInstance(writer, propertyName, "$unionType", true,
              valueWriter => valueWriter.AddPlaceholder("$unionType", unionType.Item1, Array.Empty<TypeDescriptor>()), false, null);
        } else {
          writer.AddMember(propertyName, "$unionType",
              valueWriter => valueWriter.AddPlaceholder("$unionType", unionType.Item1, Array.Empty<TypeDescriptor>()), null, false, null, null);
        }

        // Only this path records the union's display name in writtenUnions; the fallback below
        // leaves the set unchanged.
        writtenUnions.Add(unionSchema.DisplayName);
        return;
      }

      // Fallback: the schema Name, or "unknown" when it is null, with " | null" appended for
      // nullable properties, e.g. Shape | null.
      string typeName = unionSchema.Name ?? "unknown";

      if (property.IsNullable) {
        writer.AddMember(typeName + " | null", propertyName, null, false, null, null);
        return;
      }

      writer.AddMember(typeName, propertyName, null, false, null, null);
    }
  }
}
