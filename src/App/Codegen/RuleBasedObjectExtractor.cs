/*
 * Sends an object schema to the first matching rule in a list that is ordered by MaxDepth, highest
 * first. Schemas using oneOf or anyOf, and schemas not classified as objects, are left alone. An
 * object schema that no rule accepts raises InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Models;
using Microsoft.OpenApi.Models;

namespace App.Codegen;

internal class RuleBasedObjectExtractor : IObjectTypeExtractor
{
    readonly ISchemaClassifier _typeKindDetermination;
    readonly List<ISchemaTypeMapper> _rules;

    public RuleBasedObjectExtractor(ISchemaClassifier typeKindDetermination, IEnumerable<ISchemaTypeMapper> rules)
    {
        _typeKindDetermination = typeKindDetermination ?? throw new ArgumentNullException(nameof(typeKindDetermination));
        // Both arguments must be non-null. OrderByDescending is stable, so rules with MaxDepth 3,
        // 1, 3 are tried as the first 3, then the second 3, then the 1.
        this._rules = rules?.OrderByDescending(r => r.MaxDepth).ToList() ?? throw new ArgumentNullException(nameof(rules));
    }

    public void Process(string name, OpenApiSchema schema)
    {
        // This check runs before classification, so a schema with oneOf or anyOf is skipped even
        // if it would count as an object.
        bool isReferencedFormType = schema.OneOf?.Count > 0 || schema.AnyOf?.Count > 0;
        
        if (isReferencedFormType)
        {
            return;
        }
        
        var typeKind = _typeKindDetermination.ResolveKind(schema);
        if (typeKind != SchemaKind.Object)
        {
            return;
        }

        // Only the first rule that accepts the schema generates it, so the order set in the
        // constructor decides which rule wins.
        var rule = _rules.FirstOrDefault(r => r.ShouldEmitSchema(name, schema));
        if (rule == null)
        {
            throw new InvalidOperationException($"No object extraction rule found for schema '{name}'. " +
                $"Schema type: {schema.Type}, Properties: {schema.Properties?.Count}, " +
                $"AllOf: {schema.AllOf?.Count}, OneOf: {schema.OneOf?.Count}, AnyOf: {schema.AnyOf?.Count}");
        }

        rule.GenerateSchema(name, schema);
    }
}
