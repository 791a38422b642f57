/*
 * Collects alias schemas from an OpenAPI definition into one generated file and records them in
 * the shared ContextStore. ExtractRootType filters the extracted schemas to aliases, asks the file
 * generator for a single file under the options provider's alias feature name, and passes each
 * alias to CollectType with that file's item and root type descriptor. CollectType either skips an
 * alias, records it against an existing name, or attaches a deferred callback that declares the
 * alias over a $ref target, a mapped primitive, or object. Top-level aliases are entered in
 * unionMembersB and given a configured node, which ProjectWriter reads for alias-kind properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abstractions;
using App.Codegen;
using App.Files;
using App.OpenApi.Models;
using Builders;

namespace ApiClientGeneration
{
    internal class TypeCollector : IComponentExtractor
    {
        private ContextStore contextStore;
        private IReferenceResolver2 referenceResolver;
        private IEmitOptionsProvider optionsProvider;
        private TypeMapper typeMapper;
        private IFileGenerator fileGenerator;

        public TypeCollector(ContextStore contextStore, IReferenceResolver2 referenceResolver, IEmitOptionsProvider optionsProvider, TypeMapper typeMapper, IFileGenerator fileGenerator)
        {
            this.contextStore = contextStore;
            this.referenceResolver = referenceResolver;
            this.optionsProvider = optionsProvider;
            this.typeMapper = typeMapper;
            this.fileGenerator = fileGenerator;
        }

        /// <summary>
        /// Returns null and creates no file when there are no alias schemas; null arguments throw
        /// ArgumentNullException.
        /// </summary>
        public TypeDescriptor ExtractRootType(Definition definition, List<SchemaDefinition> extractedTypes)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }
            if (extractedTypes == null)
            {
                throw new ArgumentNullException(nameof(extractedTypes));
            }

            List<SchemaDefinition> aliasTypes = extractedTypes.Where(candidate => candidate.GetKind() == SchemaKind.Alias).ToList();
            TypeDescriptor rootType = null;
            ExtractedItem extractedItem = null;
            if (aliasTypes.Any())
            {
                // The loop below uses extractedItem as assigned by this callback.
                fileGenerator.AddFile(definition, optionsProvider.GetAliasTypesFeatureName(), null, null, item => extractedItem = item, out rootType);
                foreach (SchemaDefinition aliasType in aliasTypes)
                {
                    // SupportsHelperTypes decides whether every alias is treated as top-level,
                    // which governs most registry writes in CollectType.
                    CollectType(extractedItem, aliasType, rootType, optionsProvider.SupportsHelperTypes);
                }
            }
            return rootType;
        }

        /// <summary>
        /// An already-recorded display name is skipped. A type name already used by another alias,
        /// or judged a multi-line declaration, is only registered. Otherwise a declaration callback
        /// is attached to item. When isTopLevel is false the first two checks are skipped, and
        /// unionMembersB is written only in the multi-line case.
        /// </summary>
        private void CollectType(ExtractedItem item, SchemaDefinition schema, TypeDescriptor rootType, bool isTopLevel)
        {
            if (isTopLevel && contextStore.unionMembersB.ContainsKey(schema.DisplayName))
            {
                return;
            }

            // typeName is derived from the source name, while unionMembersB is keyed by display
            // name.
            string typeName = referenceResolver.GetTypeName(schema.SourceName);

            // If another alias already produced this type name, this one is recorded against that
            // name with the same node settings, so no second declaration is emitted.
            if (isTopLevel && contextStore.unionMembersB.Any(entry => entry.Value.Item1 == typeName))
            {
                contextStore.unionMembersB[schema.DisplayName] = (typeName, rootType);
                IScriptWriter existingNode = contextStore.GetOrAddNode(schema);
                existingNode.SetResolver(null);
                existingNode.SetKey(typeName);
                existingNode.SetFormatter(rootType);
                return;
            }

            // Registry keys may be reference paths; only the part after the last '/' is kept
            // before conversion, e.g. '#/components/schemas/Pet' becomes 'Pet' and then its type
            // name.
            List<string> knownNames = contextStore.typeByName.Keys
                .Select(key => key.Contains("/") ? key.Substring(key.LastIndexOf('/') + 1) : key)
                .Select(referenceResolver.GetTypeName)
                .ToList();
            if (optionsProvider.IsMultiLineDeclaration(typeName, knownNames))
            {
                contextStore.unionMembersB[schema.DisplayName] = (typeName, rootType);
                IScriptWriter reservedNode = contextStore.GetOrAddNode(schema);
                reservedNode.SetResolver(null);
                reservedNode.SetKey(typeName);
                reservedNode.SetFormatter(rootType);
                return;
            }

            ((ISubscribable<ExtractedItem>)item).Configure(args =>
            {
                // This body runs later, when the item's args are emitted, and captures schema,
                // typeName, rootType and isTopLevel. No base schema, or one with no name, means no
                // declaration.
                var baseSchema = schema.GetPrimitive();
                if (baseSchema == null || string.IsNullOrEmpty(baseSchema.GetName()))
                {
                    return;
                }

                string reference = baseSchema.GetName();
                // A '#/' base is a local reference: a registered target is declared over its type
                // reference; an unregistered one declares nothing and only records a top-level
                // alias.
                if (reference.StartsWith("#/"))
                {
                    if (contextStore.typeByName.ContainsKey(reference))
                    {
                        Builders.ITypeReference referencedType = contextStore.typeByName[reference];
                        string refName = optionsProvider.WriteAliasDeclaration(typeName, "$ref");
                        ((IFilterSink<IEmitArgs>)args).Add(refName, writer => writer.AddPlaceholder("$ref", referencedType));
                        contextStore.seenTypeNames.Add(typeName);
                        return;
                    }
                    if (isTopLevel)
                    {
                        contextStore.unionMembersB[schema.DisplayName] = (typeName, rootType);
                        IScriptWriter unresolvedNode = contextStore.GetOrAddNode(schema);
                        unresolvedNode.SetResolver(null);
                        unresolvedNode.SetKey(typeName);
                        unresolvedNode.SetFormatter(rootType);
                    }
                    return;
                }

                Type baseType = typeMapper.ConvertTypeName(baseSchema.GetName(), baseSchema.GetFormat());
                if (baseType != null)
                {
                    // When the options say the alias already matches the mapped type, no
                    // declaration is emitted and only the top-level record is kept.
                    if (optionsProvider.MatchesTypeMapping(typeName, baseType, baseSchema.GetName(), baseSchema.GetFormat()))
                    {
                        if (isTopLevel)
                        {
                            contextStore.unionMembersB[schema.DisplayName] = (typeName, rootType);
                        }
                        return;
                    }

                    string baseTypeName = optionsProvider.WriteAliasDeclaration(typeName, "$baseType");
                    if (baseSchema.GetIsNullable())
                    {
                        ((IFilterSink<IEmitArgs>)args).Add(baseTypeName, writer =>
                        {
                            // Value types are wrapped in Nullable<T>, e.g. int becomes int?;
                            // reference types are left as they are.
                            Type nullableType = baseType.IsValueType ? typeof(Nullable<>).MakeGenericType(baseType) : baseType;
                            writer.AddPlaceholder("$baseType", nullableType);
                        });
                    }
                    else
                    {
                        ((IFilterSink<IEmitArgs>)args).Add(baseTypeName, writer => writer.AddPlaceholder("$baseType", baseType));
                    }
                }
                else
                {
                    // An unmappable base name still yields a declaration, over object.
                    string objectBaseName = optionsProvider.WriteAliasDeclaration(typeName, "$baseType");
                    ((IFilterSink<IEmitArgs>)args).Add(objectBaseName, writer => writer.AddPlaceholder("$baseType", typeof(object)));
                }

                // Both sets are updated only on these declaration paths; the $ref path adds to
                // seenTypeNames alone.
                contextStore.seenTypeNames.Add(typeName);
                contextStore.seenIds.Add(typeName);
            });

            // This registration happens when the callback is attached, before it runs, so it holds
            // whichever path the callback later takes.
            if (isTopLevel)
            {
                contextStore.unionMembersB[schema.DisplayName] = (typeName, rootType);
                IScriptWriter node = contextStore.GetOrAddNode(schema);
                node.SetResolver(null);
                node.SetKey(typeName);
                node.SetFormatter(rootType);
            }
        }
    }
}
