/*
 * Gives a list of types through GetDistinctTypes, taking no arguments.
 */
using System;
using System.Collections.Generic;

namespace App.Extensions
{
    internal interface ITypeListSource
    {
        List<Type> GetDistinctTypes();
    }
}
