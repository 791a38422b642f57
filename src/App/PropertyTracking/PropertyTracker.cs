/*
 * Keeps a list of PropertyInfo entries that callers add, test by name, enumerate or clear.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class PropertyTracker : PropertyRegistryBase
    {
        private readonly List<PropertyInfo> ignoreProperties = new List<PropertyInfo>();
        public void Add(PropertyInfo ignoreProperty)
        {
            // No duplicate check is made, so adding the same property twice stores it twice.
            ignoreProperties.Add(ignoreProperty);
        }

        public bool Contains(PropertyInfo ignoreProperty)
        {
            // Matches on Name alone, so a property with that name from any declaring type counts
            // as present.
            return ignoreProperties.Any(p => p.Name == ignoreProperty.Name);
        }

        public void Clear()
        {
            ignoreProperties.Clear();
        }
        public IEnumerable<PropertyInfo> Properties
        {
            get
            {
                // Returns the list itself, so later Add or Clear calls show up through this view.
                return ignoreProperties;
            }
        }
    }
}
