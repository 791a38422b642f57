/*
 * Finishes operation groups after the per-schema pass. For each group whose head schema already
 * has an emitted holder, it makes the head generic over each entry's referenced type and registers
 * the derived type under the entry's display name. Entries whose reference is a JSON primitive
 * name instead get a standalone named type, emitted only after every group has been walked.
 * Entries with other unknown references are skipped. It reads and writes the same context maps
 * that ModelEmitter and ClientWriter fill.
 */
using System.Collections.Generic;
using System.Linq;

namespace ApiClientGeneration
{
    internal class FileWriter : Abstractions.IFileWriter
    {
        public void EmitComponents(App.Codegen.Definition definition)
        {
            var primitiveSchemas = new List<(App.OpenApi.Models.SchemaDefinition, Abstractions.OperationGrouper.OperationGroup)>();
            foreach (var group in context.refList)
            {
                // Heads are looked up by the full component path built from the group's schema
                // name, so SchemaName Pet is looked for as "#/components/schemas/Pet" among the
                // display-name keys.
                if (context.responseSchemas.TryGetValue("#/components/schemas/" + group.SchemaName, out var holder))
                {
                    foreach (var entry in group.Entries.Where(candidate => !string.IsNullOrEmpty(candidate.ReferenceKey)))
                    {
                        Builders.ITypeReference baseReference = null;
                        // Only types already in typeByName can serve as the generic argument.
                        // These are types registered by the schema pass or by earlier entries in
                        // this loop, so entry order matters.
                        if (context.typeByName.TryGetValue(entry.ReferenceKey, out var known))
                        {
                            baseReference = known;
                        }
                        else if (Abstractions.SchemaTypeHelpers.IsJsonPrimitiveName(entry.ReferenceKey))
                        {
                            primitiveSchemas.Add((entry.Schema, group));
                            continue;
                        }
                        else
                        {
                            continue;
                        }

                        // Registering the derived type lets later entries that reference this
                        // entry's display name use it as their base.
                        definition.MakeGeneric(holder, new[] { baseReference }, out Builders.IVersioned derived);
                        context.typeByName[entry.Schema.DisplayName] = (Builders.ITypeReference) derived;
                    }
                }
            }

            if (primitiveSchemas.Any())
            {
                var options = angularOptions;
                foreach (var (schema, owner) in primitiveSchemas)
                {
                    EmitPrimitiveSchema(definition, schema, owner, options);
                }
            }
        }

        private void EmitPrimitiveSchema(App.Codegen.Definition definition, App.OpenApi.Models.SchemaDefinition schema, Abstractions.OperationGrouper.OperationGroup group, App.Bootstrap.AngularOptions options)
        {
            // Primitive-backed entries become ordinary named types and are recorded in the same
            // maps as other models. The endpoint handed to the callback is stored in schemaTypes.
            var typeName = referenceResolver.GetTypeName(schema.SourceName);
            fileGenerator.AddNamedType(definition, typeName, options, endpoint =>
            {
                context.schemaTypes[schema.DisplayName] = endpoint;
            }, out App.OpenApi.Filters.IImplementation implementation);
            context.typeByName[schema.DisplayName] = (Builders.ITypeReference) implementation;
            context.schemaByName[schema.DisplayName] = schema;
        }

        public FileWriter(Abstractions.ContextStore store, Abstractions.IFileGenerator generator, App.Bootstrap.AngularOptions options, App.Files.IReferenceResolver2 resolver)
        {
            context = store;
            fileGenerator = generator;
            angularOptions = options;
            referenceResolver = resolver;
        }

        private Abstractions.ContextStore context;
        private Abstractions.IFileGenerator fileGenerator;
        private App.Bootstrap.AngularOptions angularOptions;
        private App.Files.IReferenceResolver2 referenceResolver;
    }
}
