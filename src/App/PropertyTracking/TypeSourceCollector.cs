/*
 * Produces the input types for the chosen input source. Assembly and listed types are registered
 * into the first schema root, so for those sources the result comes from non-key model
 * relationships rather than from the input list itself. Reading schema roots directly leaves them
 * unchanged, while the other sources add to them as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;
using Builders;

namespace App.PropertyTracking;

internal class TypeSourceCollector : TypeSource {
    private readonly ContextRegistration _contextRegistration;

    public TypeSourceCollector(ContextRegistration contextRegistration) {
        _contextRegistration = contextRegistration;
    }

    public IEnumerable<Type> GetTypes() {
        switch (_contextRegistration.GetInputSource()) {
            case InputSource.Assemblies:
                var registeredTypes = _contextRegistration.GetAssemblies()
                    .SelectMany(x => x.GetTypes()).ToList();
                return Add(registeredTypes);
            case InputSource.SchemaRoots:
                return _contextRegistration.GetSchemaRoots()
                    .SelectMany(x => x.Models)
                    .Where(x => !x.GetIsKey())
                    .Select(x => x.Relationship);
            case InputSource.TypeList:
                // A null IncludedTypes counts as empty, which returns no types without touching
                // the schema roots.
                var listedTypes = _contextRegistration.IncludedTypes ?? new List<Type>();
                return Add(listedTypes);
            case InputSource.ExportedAssemblies:
                var exportedTypes = _contextRegistration.GetAssemblies()
                    .SelectMany(x => x.ExportedTypes).ToList();
                return Add(exportedTypes);
            default:
                return new List<Type>();
        }
    }

    /// <summary>
    /// Empty input returns at once without creating a schema root. Otherwise an empty ItemList root
    /// is added if none exists, and the types go into the first root. ItemList.Include is called
    /// directly; for other root types, a reflected public Include(Type[]) is used and skipped when
    /// absent.
    /// </summary>
    private IEnumerable<Type> Add(List<Type> types) {
        if (!types.Any())
            return new List<Type>();

        if (!_contextRegistration.GetSchemaRoots().Any()) {
            var itemList = new ItemList(new List<ItemResolution>(), new List<CodeItem>(), null);
            _contextRegistration.GetSchemaRoots().Add(itemList);
        }

        var schemaRoot = _contextRegistration.GetSchemaRoots().First();
        if (schemaRoot is ItemList list) {
            list.Include(types.ToArray());
        } else {
            schemaRoot.GetType()
                .GetMethod("Include", new[] { typeof(Type[]) })
                ?.Invoke(schemaRoot, new object[] { types.ToArray() });
        }

        // The result covers every non-key model in that root, including ones present before this
        // call, not only the types just passed in.
        return schemaRoot.Models
            .Where(x => !x.GetIsKey())
            .Select(x => x.Relationship);
    }
}
