/*
 * Drives type emission for a list of extracted schemas. It keeps only object schemas not flagged
 * to include hidden, optionally groups them into operation groups, and emits each one by its group
 * role; then the component writer builds the derived group types. Group heads go to the client
 * writer, group members are only recorded for that later step, and all other schemas become
 * standalone named types. Results land in the shared context store, whose typeByName map also
 * marks a schema as done.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApiClientGeneration
{
    internal class ModelEmitter : Abstractions.IModelEmitter
    {
        public void GenerateSchemas(App.Codegen.Definition definition, List<App.OpenApi.Models.SchemaDefinition> extractedTypes)
        {
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (extractedTypes == null)
            {
                throw new ArgumentNullException(nameof(extractedTypes));
            }

            // ToDictionary throws if two kept schemas share a display name. The same filter is
            // repeated below for the emission loop.
            var componentSchemas = extractedTypes.Where(candidate => candidate.GetKind() == App.OpenApi.Models.SchemaKind.Object && !candidate.GetIncludeHidden()).ToDictionary((App.OpenApi.Models.SchemaDefinition candidate) => candidate.DisplayName, (App.OpenApi.Models.SchemaDefinition candidate) => candidate);
            // Groups are added only in strict mode; otherwise FindGroup sees only what refList
            // already holds.
            if (filterSettings.IsStrict)
            {
                context.refList.AddRange(grouper.GroupOperations(componentSchemas));
            }

            foreach (var schema in extractedTypes.Where(candidate => candidate.GetKind() == App.OpenApi.Models.SchemaKind.Object && !candidate.GetIncludeHidden()).ToList())
            {
                ProcessSchema(definition, schema, angularOptions);
            }

            // Must run after the loop, because it looks up group heads and base types in maps the
            // loop fills.
            componentProcessor.EmitComponents(definition);
        }

        private void ProcessSchema(App.Codegen.Definition definition, App.OpenApi.Models.SchemaDefinition schema, App.Bootstrap.AngularOptions options)
        {
            // A display name already in typeByName means the schema was emitted before, so it is
            // not emitted twice.
            if (context.typeByName.ContainsKey(schema.DisplayName))
            {
                return;
            }

            var group = grouper.FindGroup(schema, context.refList);
            if (group != null && schema.SourceName == group.SchemaName)
            {
                schemaEmitter.EmitSchema(definition, schema, group, options);
                return;
            }

            // Group members get no type here; FileWriter derives them from the head later and
            // finds the schema through schemaByName.
            if (group != null && group.Entries.Any(entry => entry.SchemaName == schema.SourceName))
            {
                context.schemaByName[schema.DisplayName] = schema;
                return;
            }

            GenerateModel(definition, schema, options);
        }

        private void GenerateModel(App.Codegen.Definition definition, App.OpenApi.Models.SchemaDefinition schema, App.Bootstrap.AngularOptions options)
        {
            var typeName = referenceResolver.GetTypeName(schema.SourceName);
            App.OpenApi.Models.Endpoint endpoint = null;
            // endpoint is assigned inside the callback and read after AddNamedType returns. The
            // node therefore gets whatever the callback stored, or null if it never ran.
            fileGenerator.AddNamedType(definition, typeName, options, generated =>
            {
                endpoint = generated;
                context.schemaTypes[schema.DisplayName] = generated;
            }, out App.OpenApi.Filters.IImplementation implementation);
            context.typeByName[schema.DisplayName] = (Builders.ITypeReference) implementation;
            context.schemaByName[schema.DisplayName] = schema;
            // The node links the schema to both its emitted type and its endpoint.
            var node = context.GetOrAddNode(schema);
            node.SetResolver((Builders.ITypeReference) implementation);
            node.SetTransport(endpoint);
        }

        public ModelEmitter(App.Files.IReferenceResolver2 resolver, Abstractions.ContextStore store, App.Bootstrap.AngularOptions options, OperationFilterSettings settings, Abstractions.OperationGrouper operationGrouper, Abstractions.IFileGenerator generator, Abstractions.IFileWriter processor, Abstractions.IClientWriter emitter)
        {
            referenceResolver = resolver;
            context = store;
            angularOptions = options;
            filterSettings = settings;
            grouper = operationGrouper;
            fileGenerator = generator;
            componentProcessor = processor;
            schemaEmitter = emitter;
        }

        private App.Files.IReferenceResolver2 referenceResolver;
        private Abstractions.ContextStore context;
        private App.Bootstrap.AngularOptions angularOptions;
        private OperationFilterSettings filterSettings;
        private Abstractions.OperationGrouper grouper;
        private Abstractions.IFileGenerator fileGenerator;
        private Abstractions.IFileWriter componentProcessor;
        private Abstractions.IClientWriter schemaEmitter;
    }
}
