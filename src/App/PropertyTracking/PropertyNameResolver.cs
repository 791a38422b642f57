/*
 * Produces a property's emitted name by handing its reflected name to the injected text sink and
 * returning whatever WriteLine gives back, so any change to the name happens in that sink.
 */
using System;
using System.Reflection;
using Annotations;
using App.Extensions;

namespace App.PropertyTracking
{
    internal class PropertyNameResolver : IPropertyNameResolver
    {
        private readonly TextSink casingNamingProvider;

        public PropertyNameResolver(
            TextSink casingNamingProvider
            )
        {
            this.casingNamingProvider = casingNamingProvider;
        }

        public string GetPropertyName(Type type, PropertyInfo p)
        {
            var propertyName = p.Name;
            return casingNamingProvider.WriteLine(propertyName);
        }
    }
}
