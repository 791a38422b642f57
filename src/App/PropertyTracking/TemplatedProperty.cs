using System;
using System.Collections.Generic;
using Annotations;

namespace App.PropertyTracking
{
    /// <summary>
    /// A property whose TypeScript type comes from a template and the items named in it.
    /// </summary>
    internal class TemplatedProperty : DeclaredProperty
    {
        public TemplatedProperty(Type? declaringType, string name, string template, List<ItemInfo> items, bool? hasDefault)
            : base(declaringType, name, hasDefault)
        {
            Template = template;
            Items = items;
        }

        public string Template { get; }

        public List<ItemInfo> Items { get; }
    }
}
