/*
 * Recognises collection response schemas and maps them to a response model whose interface type is
 * a generic reference type closed over the collection's item type. It checks the schema's name
 * suffix, finds the schema's operation group and that group's registered response schema, then
 * resolves the item schema of the value property. Any missing step returns null.
 */
using System.Linq;
using Abstractions;
using App.Codegen;
using App.OpenApi.Models;
using Builders;
using ITypeReference = Builders.ITypeReference;

namespace ApiClientGeneration;

internal class ResponseParser(ContextStore ctx, SymbolResolver modelTools, Definition type) : IResponseParser
{
    public ResponseModel? Convert(ResponseResult? schema)
    {
        // Only names ending in CollectionResponse pass. A null column order passes, while an empty
        // one returns null.
        if (schema?.GetSchema()?.Schema?.SourceName?.EndsWith("CollectionResponse") != true || schema.GetSchema().Schema.GetObjectType()?.ColumnOrder?.Count == 0)
        {
            return null;
        }

        var property = schema.GetSchema().Schema;
        var enrichment = ctx.refResolver.FindGroup(property, ctx.refList);

        // The group must name value as its discriminator; for example, a group with schema Page is
        // looked up as #/components/schemas/Page below.
        if (enrichment == null || enrichment.DiscriminatorName != "value")
        {
            return null;
        }

        var reference = "#/components/schemas/" + enrichment.SchemaName;

        if (!ctx.responseSchemas.TryGetValue(reference, out var referenceType))
        {
            return null;
        }

        var docProp = property.GetObjectType()?.ColumnFormats?
            .FirstOrDefault(kvp => kvp.Key == "value");

        if (!docProp.HasValue || docProp.Value.Value?.GetIsEnabled() != true)
        {
            return null;
        }

        var itemSchema = docProp.Value.Value;
        SchemaDefinition? actualItemSchema = null;

        // Uses the secondary schema if one is set. Otherwise it uses the first context schema that
        // matches the description, either by prefixed display name or by source name.
        if (itemSchema.GetSecondary() != null)
        {
            actualItemSchema = itemSchema.GetSecondary();
        }
        else if (!string.IsNullOrEmpty(itemSchema.GetDescription()))
        {
            var itemRef = "#/components/schemas/" + itemSchema.GetDescription();
            foreach (var contextSchema in ctx.allSchemas)
            {
                if (contextSchema.DisplayName == itemRef || contextSchema.SourceName == itemSchema.GetDescription())
                {
                    actualItemSchema = contextSchema;
                    break;
                }
            }
        }

        if (actualItemSchema == null)
        {
            return null;
        }

        var typeInfo = modelTools.ResolveType(actualItemSchema);

        if (typeInfo?.GetResolver() == null)
        {
            return null;
        }

        ((IObjectTypeBuilder<Definition>)type).MakeGeneric(referenceType, new[] { typeInfo.GetResolver() }, out var objectType);

        var result = new ResponseModel();
        result.SetIsOptional(schema.GetSchema().GetIsReadOnly());
        result.SetIsVisible(true);
        result.SetNamespaceName(schema.GetSchema().GetComment() ?? string.Empty);
        // TypeName is cleared and the generic reference is set as the interface type, so the model
        // carries its type only through that reference.
        result.TypeName = null;
        result.SetInterfaceType((ITypeReference)objectType);
        result.SetSystemType(null);

        return result;
    }
}
