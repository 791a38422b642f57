/*
 * Creates one ArtifactItem for the type it is given.
 */
using System;

namespace App.Extensions
{
    internal interface ITypeDescriptorFactory
    {
        ArtifactItem Create(Type type);
    }
}
