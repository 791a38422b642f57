/*
 * Holds a replaceable list of SuperArgument values that starts out empty, so Items is never null
 * unless a caller assigns null.
 */
using System.Collections.Generic;

namespace Annotations
{
    internal class ItemContainer
    {
        public List<SuperArgument> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                this.items = value;
            }
        }

        private List<SuperArgument> items = new List<SuperArgument>();
    }
}
