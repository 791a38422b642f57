/*
 * Runs one schema through four handler rules against a SchemaContext built from the key and the
 * schema. Each rule whose CanApply accepts the context applies in turn, so later rules see what
 * earlier ones changed. If no rule marks the context resolved, its Name and Target are added to
 * the registry.
 */
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using SchemaContext = App.Bootstrap.SchemaContext;

namespace App.Codegen;

internal class SchemaHandlerPipeline : IObjectTypeExtractor
{
    readonly GenerationOptions _typeRegistry;
    readonly List<ISchemaHandler> _handlers;
    public SchemaHandlerPipeline(GenerationOptions typeRegistry, ISchemaClassifier typeKindDetermination, SchemaHelper schemaUtility)
    {
        _typeRegistry = typeRegistry;
        _handlers =
        [
            new BaseTypeRule(typeKindDetermination),
            new ObjectPropertiesRule(typeRegistry, typeKindDetermination, schemaUtility),
            new AllOfRule(typeRegistry, schemaUtility),
            new UnionRule(typeRegistry, typeKindDetermination)
        ];
        // LINQ ordering is stable, so rules with equal Priority keep the order of the list above.
        _handlers = [.. _handlers.OrderByDescending(h => h.Priority)];
    }
    public void Process(string originalKey, Microsoft.OpenApi.Models.OpenApiSchema schema)
    {
        var context = new SchemaContext(originalKey, schema);
        foreach (var handler in _handlers)
        {
            if (handler.CanApply(context))
            {
                handler.Apply(context);
            }
        }
        if (!context.IsResolved)
        {
            _typeRegistry.Add(context.Name, context.Target);
            context.IsResolved = true;
        }
    }
}
