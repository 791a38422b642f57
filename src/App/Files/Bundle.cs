/*
 * Holds a list of item records and a list of extension results on top of the base item set. The
 * constructor that takes item records copies them, builds the base type list from each item's
 * TargetType, then gathers the non-null Context values through the SetItems overload that matches
 * their element type.
 */
using Annotations;
using Builders;
using System;
using System.Collections.Generic;
using System.Linq;


namespace App.Files
{
    internal class Bundle : ItemSetBase
    {
        private List<ItemInfo> generatedSchemaTypes = new List<ItemInfo>();

        private List<ExtensionResult> customFiles = new List<ExtensionResult>();

        public List<ItemInfo> GetItems() =>
            generatedSchemaTypes;

        public void SetItems(List<ItemInfo> items) =>
            generatedSchemaTypes = items;

        public List<ExtensionResult> GetResources() =>
            customFiles;

        public void SetItems(List<ExtensionResult> resources) =>
            customFiles = resources;

        public Bundle() : base()
        {

        }

        public Bundle(string rootPath, IEnumerable<Type> types = null) : base(rootPath, types)
        {

        }

        public Bundle(string rootPath, IEnumerable<ItemInfo> generatedSchemaTypes)
        {
            SetName(rootPath);
            // A null sequence becomes an empty list, so the Select calls below and HasItems never
            // see null.
            SetItems(generatedSchemaTypes?.ToList() ?? new List<ItemInfo>());
            SetTypes(GetItems().Select(g => g.TargetType).ToList());
            SetItems(GetItems().Where(g => g.Context != null).Select(g => g.Context).ToList());
        }

        public bool HasItems() =>
            GetItems().Any();
    }
}
