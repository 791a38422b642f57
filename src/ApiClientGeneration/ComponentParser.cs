/*
 * Turns a union response schema into a response model with one case per member and a type name
 * that joins the member names with ' | '. The reference type builder turns container members into
 * template-typed cases. Other members are resolved from the shared context tables, and the method
 * records what it resolved by adding to the caller's exclude and name sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Codegen;
using App.OpenApi.Models;
using Builders;
using ITypeReference = Builders.ITypeReference;

namespace ApiClientGeneration;

internal class ComponentParser(ContextStore ctx, IReferenceTypeBuilder containerConverter, Definition definition, ICaseConverter caseConverter) : IComponentParser
{
    public ResponseModel? BuildUnion(ResponseResult? schema, HashSet<TypeDescriptor> exclude, HashSet<string> resolvedNames, HashSet<string> namesToSkip)
    {
        // Anything that is not a union with a composition entry list yields null.
        if (schema?.GetSchema()?.Schema?.GetKind() != SchemaKind.Union || schema.GetSchema().Schema.GetComposition()?.GetEntries() == null)
        {
            return null;
        }

        var cases = new List<UnionCase>();

        foreach (var member in schema.GetSchema().Schema.GetComposition().GetEntries())
        {
            if (member.GetMetadata() != null)
            {
                // Arrays, dictionaries and anything carrying array info are built as container
                // types and skip the name lookups below. A conversion failure is rethrown with the
                // member name and kind attached.
                if (member.GetMetadata().GetKind() == SchemaKind.Array || member.GetMetadata().GetKind() == SchemaKind.Dictionary || member.GetMetadata().GetArrayType() != null)
                {
                    try
                    {
                        var containerType = containerConverter.BuildTypeReference(definition, member.GetMetadata());
                        var containerCase = new UnionCase();
                        containerCase.SetTemplateType(containerType);
                        cases.Add(containerCase);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Failed to convert union member '" + member.GetMetadata().SourceName + "' (array/dictionary) to type string. " + $"Kind: {member.GetMetadata().GetKind()}, Has ArrayInfo: {member.GetMetadata().GetArrayType() != null}", ex);
                    }
                }
            }

            ITypeReference? interfaceType = null;
            string? name = null;

            // The lookups run in a fixed order and stop at the first hit: the first union table,
            // then the second, then named types. Only the first two add the member's descriptor to
            // exclude, and they report the name into resolvedNames or namesToSkip respectively.
            if (!string.IsNullOrEmpty(member.GetValue()) && ctx.unionMembersA.TryGetValue(member.GetValue(), out var primary))
            {
                exclude.Add(primary.Item2);
                name = primary.Item1;
                resolvedNames.Add(primary.Item1);
            }
            else if (!string.IsNullOrEmpty(member.GetValue()) && ctx.unionMembersB.TryGetValue(member.GetValue(), out var secondary))
            {
                exclude.Add(secondary.Item2);
                name = secondary.Item1;
                namesToSkip.Add(secondary.Item1);
            }
            else if (!string.IsNullOrEmpty(member.GetValue()) && ctx.typeByName.TryGetValue(member.GetValue(), out var knownType))
            {
                interfaceType = knownType;

                if (ctx.schemaByName.TryGetValue(member.GetValue(), out var knownSchema))
                {
                    name = knownSchema.SourceName;
                }
            }

            // Falls back to the member's own name only when no lookup gave a name or a type. A
            // name containing UnionMember together with Object or Array becomes unknown before
            // case conversion.
            if (string.IsNullOrEmpty(name) && interfaceType == null && !string.IsNullOrEmpty(member.GetName()))
            {
                name = member.GetName();

                if (name.Contains("UnionMember"))
                {
                    if (name.Contains("Object") || name.Contains("Array"))
                    {
                        name = "unknown";
                    }
                }

                name = caseConverter.ToTypeName(name);
            }

            var unionCase = new UnionCase();
            unionCase.SetInterfaceType(interfaceType);
            unionCase.SetSystemType(null);
            unionCase.SetName(name);
            cases.Add(unionCase);
        }

        // Blank names are dropped and duplicates removed, so cases named Cat, Dog and Cat give Cat
        // | Dog; with no names left, the type name is unknown.
        var names = cases
            .Where(c => !string.IsNullOrWhiteSpace(c.GetName()))
            .Select(c => c.GetName())
            .Distinct()
            .ToList();

        var typeName = names.Any() ? string.Join(" | ", names) : "unknown";

        var result = new ResponseModel { Parameters = cases, TypeName = typeName };
        result.SetIsOptional(schema.GetSchema().GetIsReadOnly());
        result.SetIsVisible(true);
        result.SetNamespaceName(schema.GetSchema().GetComment() ?? string.Empty);

        return result;
    }
}
