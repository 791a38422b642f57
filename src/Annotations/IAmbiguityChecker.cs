/*
 * Declares a yes-or-no check on a Type that may be null.
 */
using System;

namespace Annotations
{
    internal interface IAmbiguityChecker
    {
        bool ResolveAmbiguousNames(Type? targetType);
    }
}
