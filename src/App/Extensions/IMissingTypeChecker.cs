/*
 * Maps types to collections of types, computed from artifact items and a set of exception types.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface IMissingTypeChecker
    {
        Dictionary<Type, ICollection<Type>> CreateDifferences(IEnumerable<ArtifactItem> schemas, IEnumerable<Type> exceptionTypes);
    }
}
