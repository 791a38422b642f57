/*
 * Turns a schema that the classifier marks as a dictionary into a dictionary-kind SchemaDefinition
 * and adds it to the registry under the name it was given. Schemas of any other kind are ignored.
 * The key type is fixed to "string" and the value type is read from additionalProperties, with
 * "object" as the fallback. Setting DEBUG_TYPEKIND to "1" prints each step to the console.
 */
using System;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.OpenApi.Models.SchemaContext;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class DictionaryTypeExtractor : IDictionaryTypeExtractor
{
    /// <summary>
    /// Every dictionary definition built here is added to this object through AddWithSource,
    /// together with its source schema.
    /// </summary>
    readonly GenerationOptions _schemaRegistry;
    readonly ISchemaClassifier _typeKindDetermination;

    public DictionaryTypeExtractor(GenerationOptions schemaRegistry, ISchemaClassifier typeKindDetermination)
    {
        _schemaRegistry = schemaRegistry;
        _typeKindDetermination = typeKindDetermination;
    }

    /// <summary>
    /// Classification runs first, so a non-dictionary schema returns before anything is built. The
    /// environment variable is read again on every call.
    /// </summary>
    public void CollectSchema(string name, OpenApiSchema schema)
    {
        var typeKind = _typeKindDetermination.ResolveKind(schema);
        
        if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
        {
            Console.WriteLine("DictionaryTypeExtractor.Extract called:");
            Console.WriteLine($"  Name: {name}");
            Console.WriteLine($"  TypeKind: {typeKind}");
        }
        
        if (typeKind != SchemaKind.Dictionary)
        {
            return;
        }

        // The value type text goes into the context's description slot, and the schema's Nullable
        // flag and description are copied across unchanged.
        var partial = new SchemaContext();
        partial.SetName("string");
        partial.SetDescription(GetAdditionalPropertiesType(schema));
        partial.SetIsRequired(schema.Nullable);
        partial.SetLocation(schema.Description);

        if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
        {
            Console.WriteLine($"  Creating dictionary with value type: {partial.GetDescription()}");
        }
            
        // A name that is already a component path is used as it is. Any other name is swapped for
        // a component path built from Title when a title is set, so an inline schema titled PetMap
        // is named from "#/components/schemas/PetMap".
        var registeredSchema = new SchemaDefinition
        {
            SourceName = name.StartsWith("#/components/schemas/") 
                ? IdentifierNaming.ToTypeName(name) 
                : string.IsNullOrEmpty(schema.Title) 
                    ? IdentifierNaming.ToTypeName(name)
                    : IdentifierNaming.ToTypeName($"#/components/schemas/{schema.Title}"),
            DisplayName = name
        };
        registeredSchema.SetKind(SchemaKind.Dictionary);
        registeredSchema.SetDictionary(partial);
            
        if (Environment.GetEnvironmentVariable("DEBUG_TYPEKIND") == "1")
        {
            Console.WriteLine($"  Registering as: {registeredSchema.SourceName} (Kind: {registeredSchema.GetKind()})");
        }

        // The registry key is the original name, not the derived SourceName.
        _schemaRegistry.AddWithSource(name, registeredSchema, schema);
    }
    
    /// <summary>
    /// Type wins over a reference, so {type: integer} gives "integer". A $ref to Pet with no
    /// ReferenceV3 text gives "#/components/schemas/Pet". A missing additionalProperties, or one
    /// that has neither a type nor a reference, gives "object".
    /// </summary>
    string GetAdditionalPropertiesType(OpenApiSchema schema)
    {
        if (schema.AdditionalProperties is { } additionalSchema)
        {
            if (!string.IsNullOrEmpty(additionalSchema.Type))
                return additionalSchema.Type;
            
            if (additionalSchema.Reference is { })
            {
                return additionalSchema.Reference.ReferenceV3 ?? $"#/components/schemas/{additionalSchema.Reference.Id}";
            }
        }
        
        return "object";
    }
}
