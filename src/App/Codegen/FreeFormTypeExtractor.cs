using System;
using System.Collections.Generic;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Any;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

/// <summary>
/// Registers schemas classified as FreeFormType under one of three annotation sections. Any other
/// kind returns without effect.
/// </summary>
internal class FreeFormTypeExtractor : IFallbackTypeExtractor
{
    readonly GenerationOptions _schemaRegistry;
    readonly ISchemaClassifier _typeKindDetermination;

    public FreeFormTypeExtractor(GenerationOptions schemaRegistry, ISchemaClassifier typeKindDetermination)
    {
        _schemaRegistry = schemaRegistry;
        _typeKindDetermination = typeKindDetermination;
    }

    public void Extract(string name, OpenApiSchema schema)
    {
        var typeKind = _typeKindDetermination.ResolveKind(schema);
        
        // Setting DEBUG_TYPEKIND to exactly "1" only writes trace lines to the console.
        if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
        {
            Console.WriteLine("FreeFormTypeExtractor.Extract called:");
            Console.WriteLine($"  Name: {name}");
            Console.WriteLine($"  TypeKind determined: {typeKind}");
        }
        
        if (typeKind != SchemaKind.FreeFormType)
        {
            return;
        }

        // Order matters. IsObjectFreeForm checks additionalProperties only when type is "object",
        // so an untyped schema with additionalProperties would pass it. Testing for a dictionary
        // first sends that schema to the typed form.
        if (IsDictionaryType(schema))
        {
            RegisterNestedFreeForm(schema, name);
        }
        else if (IsDirectFreeFormSchema(schema))
        {
            RegisterDirectFreeForm(schema, name);
        } 
        else if (IsObjectFreeForm(schema))
        {
            RegisterObjectFreeForm(schema, name);
        }
        else
        {
            // Throw exception for unsupported schema types instead of registering as object
            throw new NotSupportedException($"Schema '{name}' is not a free-form type - has defined structure");
        }
    }

    /// <summary>
    /// The three Register methods differ only in the section and the SetIsEnabled flag. Only the
    /// dictionary form passes true.
    /// </summary>
    void RegisterObjectFreeForm(OpenApiSchema schema, string name)
    {
        var partial = new Annotation();
        partial.SetSection(AnnotationKind.ObjectFreeFormType);
        partial.SetIsSealed(schema.Nullable);
        partial.SetValue(ExtractDefault(schema.Default));
        partial.SetPrefix(schema.Description);
        partial.SetSuffix(schema.Title);
        // The example becomes at most one item, stored as text.
        partial.Items = ExtractExampleString(schema.Example);
        partial.SetIsEnabled(false);
            
        var registeredSchema = new SchemaDefinition
        {
            SourceName = IdentifierNaming.ToTypeName(name),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.FreeFormType);
        registeredSchema.SetAnnotation(partial);

        // Registered under the raw name. SourceName is the identifier derived from that name.
        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterDirectFreeForm(OpenApiSchema schema, string name)
    {
        var partial = new Annotation();
        partial.SetSection(AnnotationKind.FreeFormType);
        partial.SetIsSealed(schema.Nullable);
        partial.SetValue(ExtractDefault(schema.Default));
        partial.SetPrefix(schema.Description);
        partial.SetSuffix(schema.Title);
        partial.Items = ExtractExampleString(schema.Example);
        partial.SetIsEnabled(false);
            
        var registeredSchema = new SchemaDefinition
        {
            SourceName = IdentifierNaming.ToTypeName(name),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.FreeFormType);
        registeredSchema.SetAnnotation(partial);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    void RegisterNestedFreeForm(OpenApiSchema schema, string name)
    {
        var partial = new Annotation();
        partial.SetSection(AnnotationKind.TypedFreeForm);
        partial.SetIsSealed(schema.Nullable);
        partial.SetValue(ExtractDefault(schema.Default));
        partial.SetPrefix(schema.Description);
        partial.SetSuffix(schema.Title);
        partial.Items = ExtractExampleString(schema.Example);
        partial.SetIsEnabled(true);
            
        var registeredSchema = new SchemaDefinition
        {
            SourceName = IdentifierNaming.ToTypeName(name),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.FreeFormType);
        registeredSchema.SetAnnotation(partial);

        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }

    bool IsObjectFreeForm(OpenApiSchema schema)
    {
        // Must not have defined properties
        if (schema.Properties?.Count > 0)
            return false;

        // Should be an object type (even if type is not explicitly set)
        if (!string.IsNullOrEmpty(schema.Type) && schema.Type != "object")
            return false;

        // For explicit object type, check if it has additionalProperties
        if (schema.Type == "object")
        {
            // An object with type "object" but no properties or additionalProperties defined 
            // is likely invalid, but let's check for explicit dictionary indicators
            // that would make it NOT a free-form object
            if (schema.AdditionalProperties != null ||
                schema.Required?.Count > 0 ||
                schema.MinProperties.HasValue ||
                schema.MaxProperties.HasValue ||
                schema.Discriminator != null)
                return false;
        }

        // Must not be an enum
        if (schema.Enum != null && schema.Enum.Count > 0)
            return false;

        // Must not have complex type indicators
        if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 ||
            schema.AllOf?.Count > 0 || schema.Items != null ||
            schema.Not != null || schema.Xml != null ||
            schema.ExternalDocs != null)
            return false;

        // Must not have validation constraints
        if (schema.Minimum.HasValue || schema.Maximum.HasValue ||
            schema.MinLength.HasValue || schema.MaxLength.HasValue ||
            schema.MinItems.HasValue || schema.MaxItems.HasValue ||
            !string.IsNullOrEmpty(schema.Pattern) || !string.IsNullOrEmpty(schema.Format))
            return false;

        return true;
    }

    /// <summary>
    /// Accepts no type or "object" with no properties, enum, composition, reference, items or
    /// additionalProperties. It also needs some metadata, or it returns false.
    /// </summary>
    bool IsDirectFreeFormSchema(OpenApiSchema schema)
    {
        // Schema should not have any specific type or should be object type
        if (!string.IsNullOrEmpty(schema.Type) && schema.Type != "object")
            return false;

        // Should not have properties
        if (schema.Properties?.Count > 0)
            return false;

        // Should not be an enum
        if (schema.Enum?.Count > 0)
            return false;

        // Should not have oneOf, anyOf, allOf
        if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
            return false;

        // Should not have reference, items, or additionalProperties (for dictionaries)
        if (schema.Reference != null || schema.Items != null || schema.AdditionalProperties != null)
            return false;

        // Has metadata like description, title, examples, or defaults (typical free-form indicators)
        return !string.IsNullOrEmpty(schema.Description) ||
               !string.IsNullOrEmpty(schema.Title) ||
               schema.Example != null ||
               schema.Default != null;
    }

    bool IsDictionaryType(OpenApiSchema schema)
    {
        // Dictionary type must not have defined properties
        if (schema.Properties != null && schema.Properties.Count > 0)
            return false;

        // Dictionary type should either be an object type with additionalProperties defined,
        // or have no type indicator at all (which makes it eligible for free-form)
        if (!string.IsNullOrEmpty(schema.Type) && schema.Type != "object")
            return false;

        if (schema.Enum?.Count > 0)
            return false;

        if (schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0 || schema.AllOf?.Count > 0)
            return false;

        if (schema.Reference != null || schema.Items != null)
            return false;

        // Any non-null additionalProperties value schema counts, whatever its own shape.
        return schema.AdditionalProperties is { };
    }

    /// <summary>
    /// A primitive default is kept as its value's text, any other as its ToString text. A missing
    /// default stays null.
    /// </summary>
    object? ExtractDefault(IOpenApiAny? iOpenApiAny) => iOpenApiAny is IOpenApiPrimitive
        ? iOpenApiAny.GetType().GetProperty("Value")?.GetValue(iOpenApiAny)?.ToString()
        : iOpenApiAny?.ToString();

    List<object> ExtractExampleString(IOpenApiAny? example)
    {
        if (example is null)
        {
            // A missing example yields an empty list, not a list holding null.
            return [];
        }

        return [example?.ToString()];
    }
}
