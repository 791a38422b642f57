/*
 * Hands a Type, its ItemResolution and a TypeConvention list to one void method.
 */
using System;
using System.Collections.Generic;
using Builders;

namespace Annotations
{
    internal interface IEntityConvention
    {
        void ApplyConventions(Type type, ItemResolution typeConfiguration, List<TypeConvention> configurations);
    }
}
