/*
 * Builds the final API specification from the registered types and the operations, keeping the
 * types that the kept operations can reach. Collect applies the operation filter, then the header
 * filter, and then picks a type set. When no operations remain it keeps every registered type.
 * When an operation filter is set it keeps only the types the operations reach. Otherwise it keeps
 * those types plus every type named under components/schemas. The search is breadth-first over a
 * queue and a set shared by Enqueue, EnqueueOperationTypes and ResolveNestedTypes, so each type is
 * visited once.
 */
using System.Collections.Generic;
using System.Linq;
using App.Bootstrap;
using App.OpenApi.Filters;
using App.OpenApi.Models;

namespace App.Codegen
{
    /// <summary>
    /// itemBag supplies the optional operation and header filters; a null filter means that step is
    /// skipped.
    /// </summary>
    internal class ReachableSchemaCollector(ItemBag itemBag) : IDocumentAssembler
    {
        public ApiSpecification Collect(GenerationOptions registry, List<OperationItem> operations)
        {
            var registeredTypes = registry.Entries();
            var filteredOperations = GetFilteredOperations(operations);

            // Drop header parameters that the header filter rejects
            if (itemBag.GetHeaderFilter() != null)
            {
                // Parameter lists are replaced on the operation objects themselves, which are the
                // same objects the caller passed in. Non-header parameters always pass; header
                // parameters stay only when the filter returns true for them.
                foreach (var operation in filteredOperations)
                {
                    operation.SetParameterList(operation.GetParameterList()
                        .Where(header => header.GetLocation() != HttpVerbKind.Header || itemBag.GetHeaderFilter()(new HeaderFilterAdapter(header, operation)))
                        .ToList());
                }
            }

            // Example: if an operation filter keeps no operations, the result is every registered
            // type, not none. If it keeps some, component schemas that those operations do not
            // reach are dropped.
            var collectedTypes = filteredOperations.Any()
                ? itemBag.GetOperationFilter() != null
                    ? CollectOperationTypes(filteredOperations, registeredTypes)
                    : EliminateUnusedTypes(filteredOperations, registeredTypes)
                : registeredTypes.Values.ToList();

            var dataInfoTypes = new ApiSpecification();
            dataInfoTypes.SetSegments(collectedTypes);
            dataInfoTypes.SetLinks(filteredOperations);

            return dataInfoTypes;
        }

        private List<SchemaDefinition> CollectOperationTypes(List<OperationItem> usedOperations, Dictionary<string, SchemaDefinition> registeredTypes)
        {
            // Only types used by the filtered operations are kept
            var typesToKeep = new HashSet<SchemaDefinition>();
            var queue = new Queue<SchemaDefinition>();

            foreach (var operation in usedOperations)
            {
                EnqueueOperationTypes(operation, typesToKeep, queue);
            }

            // Expands the seeds to everything they refer to; without this step only the top-level
            // body and parameter types would be kept.
            ResolveNestedTypes(typesToKeep, queue);
            return typesToKeep.ToList();
        }

        private List<SchemaDefinition> EliminateUnusedTypes(List<OperationItem> usedOperations, Dictionary<string, SchemaDefinition> registeredTypes)
        {
            // Collect all types that should be kept:
            // - Named schemas from components/schemas
            // - Used by operations (passed as parameter)
            var typesToKeep = new HashSet<SchemaDefinition>();
            var queue = new Queue<SchemaDefinition>();

            foreach (var type in registeredTypes.Values)
            {
                // Component schemas are recognized by a display name starting with
                // "#/components/schemas/", so they are kept even when no operation uses them.
                if (type.DisplayName != null && type.DisplayName.StartsWith("#/components/schemas/"))
                {
                    Enqueue(type, typesToKeep, queue);
                }
            }

            foreach (var operation in usedOperations)
            {
                EnqueueOperationTypes(operation, typesToKeep, queue);
            }

            ResolveNestedTypes(typesToKeep, queue);
            return typesToKeep.ToList();
        }

        private static void EnqueueOperationTypes(OperationItem operation, HashSet<SchemaDefinition> typesToKeep, Queue<SchemaDefinition> queue)
        {
            // Both the schema type and the item type are seeded, so an array body also keeps its
            // element type. Enqueue ignores any null part.
            var requestInfo = operation.GetRequestBody()?.GetSchema();
            Enqueue(requestInfo?.GetSchemaType(), typesToKeep, queue);
            Enqueue(requestInfo?.ItemType, typesToKeep, queue);

            // Include header types
            foreach (var header in operation.GetParameterList())
            {
                // Every parameter left in the list is seeded this way, after the header filter has
                // already removed rejected headers.
                var headerInfo = header.GetSchemaInfo();
                Enqueue(headerInfo?.GetSchemaType(), typesToKeep, queue);
                Enqueue(headerInfo?.ItemType, typesToKeep, queue);
            }
        }

        private static void ResolveNestedTypes(HashSet<SchemaDefinition> typesToKeep, Queue<SchemaDefinition> queue)
        {
            // Transitively resolve all nested types
            // A type's nested types include: union variants, object properties, array items, etc.
            while (queue.Count > 0)
            {
                var currentType = queue.Dequeue();

                // If this is an object type, add all property types
                if (currentType.GetKind() == SchemaKind.Object && currentType.GetObjectType()?.ColumnFormats != null)
                {
                    // Each property contributes up to three linked types, and Enqueue skips any
                    // that are null.
                    foreach (var property in currentType.GetObjectType().ColumnFormats.Values)
                    {
                        Enqueue(property.GetPrimary(), typesToKeep, queue);
                        Enqueue(property.GetSecondary(), typesToKeep, queue);
                        Enqueue(property.GetTertiary(), typesToKeep, queue);
                    }
                }

                // If this is an array type, add the item type
                if (currentType.GetKind() == SchemaKind.Array)
                {
                    // For arrays, the item type is taken from the options of the array
                    // constraints.
                    Enqueue(currentType.GetArrayType()?.GetOptions(), typesToKeep, queue);
                }

                // If this is a union type, add all union variants
                if (currentType.GetKind() == SchemaKind.Union && currentType.GetComposition()?.GetMetadataList() != null)
                {
                    foreach (var variant in currentType.GetComposition().GetMetadataList())
                    {
                        Enqueue(variant, typesToKeep, queue);
                    }
                }

                // If this is a dictionary type, add the value type
                if (currentType.GetKind() == SchemaKind.Dictionary)
                {
                    Enqueue(currentType.GetDictionary()?.GetSchema(), typesToKeep, queue);
                }

                // If this is a reference type, add the referenced type
                if (currentType.GetKind() == SchemaKind.Reference)
                {
                    // References are followed to their target, so keeping an alias also keeps the
                    // type it points to.
                    Enqueue(currentType.GetReference()?.GetMetadata(), typesToKeep, queue);
                }
            }
        }

        private static void Enqueue(SchemaDefinition type, HashSet<SchemaDefinition> typesToKeep, Queue<SchemaDefinition> queue)
        {
            // HashSet.Add returns false for a type that is already kept, so each type is queued
            // only once. A type that refers to itself, such as a node whose property has the
            // node's own type, therefore cannot loop forever.
            if (type != null && typesToKeep.Add(type))
            {
                queue.Enqueue(type);
            }
        }

        private List<OperationItem> GetFilteredOperations(List<OperationItem> operations)
        {
            // Without an operation filter the same list instance is returned, not a copy.
            if (itemBag.GetOperationFilter() is null)
                return operations;

            return operations.Where(operation => itemBag.GetOperationFilter()(operation)).ToList();
        }
    }
}
