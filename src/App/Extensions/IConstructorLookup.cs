/*
 * Gives the reflected constructor parameters of a type as a ParameterInfo array.
 */
using System;
using System.Reflection;

namespace App.Extensions
{
    internal interface IConstructorLookup
    {
        ParameterInfo[] GetConstructorParameters(Type type);
    }
}
