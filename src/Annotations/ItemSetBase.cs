/*
 * Holds a name and a list of types. The two-argument constructor copies the given sequence into a
 * new list, or starts an empty one when types is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Annotations
{
    internal class ItemSetBase
    {
        private string name;
        private List<Type> types = new List<Type>();

        public ItemSetBase()
        {
        }

        public ItemSetBase(string name, IEnumerable<Type>? types = null)
        {
            SetName(name);
            // ToList builds a separate list, so later changes to the caller's sequence do not
            // reach this one.
            SetTypes(types?.ToList() ?? new List<Type>());
        }

        public string GetName() { return name; }
        public void SetName(string value) { name = value; }
        public List<Type> GetTypes() { return types; }
        public void SetTypes(List<Type> value) { types = value; }
    }
}
