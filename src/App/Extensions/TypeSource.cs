/*
 * Yields a sequence of types through GetTypes, taking no arguments.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface TypeSource
    {
        IEnumerable<Type> GetTypes();
    }
}
