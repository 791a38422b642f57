/*
 * Collects ArtifactItem descriptors as a sequence, taking no input.
 */
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface ITypeDescriptorProvider2
    {
        IEnumerable<ArtifactItem> CollectTypeDescriptors();
    }
}
