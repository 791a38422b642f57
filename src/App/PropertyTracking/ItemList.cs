/*
 * Defines a registration builder whose factory hook produces more instances of this same type, so
 * every registration it creates is itself an ItemList built from items, code items and a name.
 */
namespace App.PropertyTracking
{
    using App.CodegenRules;
    using App.Extensions;
    using Builders;
    using System.Collections.Generic;
    internal class ItemList : RegistrationBuilder<IDefinitionBase>, IDefinitionBase
    {
        public ItemList(List<ItemResolution> items, List<CodeItem> codeItems, string name)
            : base(items, codeItems, name)
        {
        }

        /// <summary>
        /// Passes all three arguments through unchanged to a fresh ItemList.
        /// </summary>
        protected override IDefinitionBase CreateRegistration(List<ItemResolution> items, List<CodeItem> codeItems, string name)
        {
            return new ItemList(
                items,
                codeItems,
                name);
        }
    }
}
