using System;
using System.Reflection;

namespace App.Extensions
{
    /// <summary>
    /// Gives the TypeScript declaration of one property of an owner type.
    /// </summary>
    internal interface IDescriptorFactory
    {
        string FormatPropertyType(Type type, PropertyInfo propInfo);
    }
}
