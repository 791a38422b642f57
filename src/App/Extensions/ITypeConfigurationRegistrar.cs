using System;
using Builders;

namespace App.Extensions
{
    /// <summary>
    /// Applies the naming rules (type names, paths, file names) to the resolution of a type.
    /// </summary>
    internal interface ITypeConfigurationRegistrar
    {
        void Configure(Type type, ItemResolution typeConfiguration);
    }
}
