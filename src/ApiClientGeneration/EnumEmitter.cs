/*
 * Turns the allOf list of a schema into interfaces on the endpoint's type builder and reports the
 * outcome in a Workspace. The work happens inside the Configure callback. When there are several
 * references and the logger's AllowDuplicateProperties setting is off, every reference except the
 * last moves to the result's name list, unless some referenced schema has a hidden, commented or
 * known-reference property. Each remaining reference found in the type table then takes one of two
 * paths. A response schema goes into the caller's unresolvedNames list, and an implementation
 * becomes both an interface and a result entry.
 */
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using Annotations;
using App.CodegenRules;
using App.OpenApi.Filters;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration;

/// <summary>
/// Collects the interfaces referenced through a schema's allOf list
/// </summary>
internal class EnumEmitter : ParameterCollector
{
    private readonly ContextStore _contextStore;
    private readonly IDocumentationWriter _allOfResolver;
    private readonly IKnownReferenceCheck _knownReferenceCheck;
    private readonly ILogger _logger;

    public EnumEmitter(
        ContextStore contextStore,
        IDocumentationWriter allOfResolver,
        IKnownReferenceCheck knownReferenceCheck,
        ILogger logger)
    {
        _contextStore = contextStore;
        _allOfResolver = allOfResolver;
        _knownReferenceCheck = knownReferenceCheck;
        _logger = logger;
    }

    public Workspace CollectReferences(Endpoint endpoint, SchemaDefinition schema, bool skip, List<string> unresolvedNames)
    {
        var result = new Workspace();
        // Skipping, a missing object type or an empty allOf returns an empty Workspace without
        // touching the endpoint.
        if (skip || schema.GetObjectType()?.AllOf == null || !schema.GetObjectType().AllOf.Any())
            return result;

        ((ISchemaContextExtensions<Endpoint>)endpoint).Configure(builder =>
        {
            List<string> allOf = schema.GetObjectType().AllOf;
            _allOfResolver.HasConflictingProperties(allOf);

            if (allOf.Count > 1 && !_logger.AllowDuplicateProperties())
            {
                // Only the last reference is kept as a base when none of them carries complex properties
                if (!allOf.Any(referenceName =>
                    {
                        // Looked up by display name in the full schema list; a reference with no
                        // match or no properties counts as simple.
                        var referenced = _contextStore.allSchemas.FirstOrDefault(s => s.DisplayName == referenceName);
                        if (referenced?.GetObjectType()?.Properties != null)
                        {
                            return referenced.GetObjectType().Properties.Values.Any(p =>
                                p.GetIsHidden() ||
                                !string.IsNullOrEmpty(p.GetComment()) ||
                                _knownReferenceCheck.IsKnownReference(p));
                        }
                        return false;
                    }))
                {
                    // Example: allOf [A, B, C] with only simple references puts A and B into the
                    // result's names and continues with just C.
                    for (int i = 0; i < allOf.Count - 1; i++)
                    {
                        result.GetNames().Add(allOf[i]);
                    }
                    allOf = new List<string> { allOf.Last() };
                }
            }

            foreach (string referenceName in allOf)
            {
                // Names without an entry in the type table are dropped without any record.
                if (_contextStore.typeByName.TryGetValue(referenceName, out Builders.ITypeReference type))
                {
                    if (_contextStore.responseSchemas.ContainsValue(type as IValueHolder))
                    {
                        // unresolvedNames belongs to the caller and only has the name appended;
                        // such a reference is not added as an interface.
                        unresolvedNames.Add(referenceName);
                    }
                    else if (type is IImplementation implementation)
                    {
                        builder.IncludeInterfaces(new[] { implementation });
                        result.GetEntries().Add(implementation);
                    }
                }
            }
        });

        return result;
    }
}
