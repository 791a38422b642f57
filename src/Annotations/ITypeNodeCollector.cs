/*
 * Collects a sequence of MatrixItem nodes from one given Type.
 */
using System;
using System.Collections.Generic;

namespace Annotations
{
    internal interface ITypeNodeCollector
    {
        IEnumerable<MatrixItem> CollectNodes(Type type);
    }
}
