/*
 * Builds a generic type reference for a hidden property whose comment names a base schema and
 * whose GenericArguments name the type arguments. The base and each argument are looked up in
 * contextStore.typeByName under "#/components/schemas/" keys, and the base must be an
 * IValueHolder. Definition.MakeGeneric then produces the constructed type, and any failed
 * condition returns null.
 */
using System.Collections.Generic;
using Abstractions;
using App.Codegen;
using App.CodegenRules;
using App.OpenApi.Models;
using Builders;
using ITypeReference = Builders.ITypeReference;

namespace ApiClientGeneration;

/// <summary>
/// Resolves references to generic schema instances.
/// </summary>
internal class SchemaReferenceResolver : IReferenceResolver
{
    private readonly ContextStore contextStore;
    private readonly Definition definition;

    public SchemaReferenceResolver(ContextStore contextStore, Definition definition)
    {
        this.contextStore = contextStore;
        this.definition = definition;
    }

    public ITypeReference? ResolveReference(PropertyDefinition property, ITypeReference fallback)
    {
        // Null unless the property is hidden, has a comment and lists at least one generic
        // argument.
        if (!property.GetIsHidden() || property.GetComment() == null || property.GenericArguments == null || property.GenericArguments.Count == 0)
        {
            return null;
        }

        string baseKey = "#/components/schemas/" + property.GetComment();
        if (!contextStore.typeByName.TryGetValue(baseKey, out ITypeReference baseReference) || !(baseReference is IValueHolder holder))
        {
            return null;
        }

        var arguments = new List<ITypeReference>();
        foreach (string argumentName in property.GenericArguments)
        {
            string argumentKey = "#/components/schemas/" + argumentName;
            if (contextStore.typeByName.TryGetValue(argumentKey, out ITypeReference argument))
            {
                arguments.Add(argument);
            }
        }

        // Unresolved arguments are skipped in the loop, so a shorter list means at least one is
        // missing, e.g. two names with one found gives 1 ≠ 2 and null.
        if (arguments.Count != property.GenericArguments.Count)
        {
            return null;
        }

        definition.MakeGeneric(holder, arguments.ToArray(), out IVersioned result);
        return result;
    }
}
