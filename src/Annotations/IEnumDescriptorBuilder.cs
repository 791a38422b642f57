/*
 * Builds an EnumDefinition from a Type; the ItemResolution argument may be null.
 */
using System;
using Builders;

namespace Annotations
{
    internal interface IEnumDescriptorBuilder
    {
        EnumDefinition Build(Type type, ItemResolution? typeConfiguration);
    }
}
