/*
 * Gathers the descriptors for every type to generate, plus the custom files. In Resolve mode, it
 * keeps asking the missing-type checker which referenced types are absent and adds them. If any
 * were added, it rebuilds all descriptors from the enlarged type list. Custom file items are
 * appended last, after any rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using Annotations;
using App.Extensions;

namespace App.Files
{
    internal class TypeDescriptorCollector : ITypeDescriptorProvider2
    {
        private readonly IEntrySource _entrySource;
        private readonly ContextRegistration _contextRegistration;
        private readonly IMissingTypeChecker _missingTypeChecker;
        private readonly IInterfaceSource _interfaceSource;
        private readonly ITypeDescriptorFactory _typeDescriptorFactory;
        private readonly IItemFactory _itemFactory;
        private readonly IExtraTypeSource _extraTypeSource;

        public TypeDescriptorCollector(IEntrySource entrySource, ContextRegistration contextRegistration, IMissingTypeChecker missingTypeChecker, IInterfaceSource interfaceSource, ITypeDescriptorFactory typeDescriptorFactory, IItemFactory itemFactory, IExtraTypeSource extraTypeSource)
        {
            _entrySource = entrySource;
            _contextRegistration = contextRegistration;
            _missingTypeChecker = missingTypeChecker;
            _interfaceSource = interfaceSource;
            _typeDescriptorFactory = typeDescriptorFactory;
            _itemFactory = itemFactory;
            _extraTypeSource = extraTypeSource;
        }

        public IEnumerable<ArtifactItem> CollectTypeDescriptors()
        {
            // The entry source's columns are cleared before each round of descriptor creation,
            // both here and before the rebuild below.
            _entrySource.ClearColumns();
            var types = _interfaceSource.ResolveTypes();
            // Custom files get their folders and file names before any type is written, so a type that
            // imports one of them sees its final path.
            var customFiles = _extraTypeSource.ResolveAll();
            var items = types.Select(_typeDescriptorFactory.Create).ToList();

            if (_contextRegistration.InterfaceGeneration == GenerationSettings.Resolve)
            {
                var allTypes = types.ToList();
                var addedTypes = new List<System.Type>();
                ResolveMissingTypes(items, allTypes, addedTypes);

                // All items are created again after a fresh ClearColumns, not just the new ones,
                // so every descriptor is built with the full type list known.
                if (addedTypes.Any())
                {
                    _entrySource.ClearColumns();
                    items = allTypes.Select(_typeDescriptorFactory.Create).ToList();
                }
            }

            var customItems = customFiles.Select(_itemFactory.CreateItem);
            items.AddRange(customItems);
            return items;
        }

        private void ResolveMissingTypes(List<ArtifactItem> items, List<System.Type> knownTypes, List<System.Type> addedTypes)
        {
            // Each round checks only the newest items against all types known so far. For example,
            // if A needs B and B needs C, round one adds B, round two adds C, and round three
            // finds nothing, which ends the recursion.
            var missingTypes = _missingTypeChecker.CreateDifferences(items, knownTypes);

            if (missingTypes.Any())
            {
                var newTypes = missingTypes.SelectMany(x => x.Value).ToList();
                addedTypes.AddRange(newTypes);
                var newItems = newTypes.Select(_typeDescriptorFactory.Create).ToList();
                knownTypes.AddRange(newTypes);
                ResolveMissingTypes(newItems, knownTypes, addedTypes);
            }
        }
    }
}
