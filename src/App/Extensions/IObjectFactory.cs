/*
 * Creates an instance of a type from an array of parameters.
 */
using System;

namespace App.Extensions
{
    internal interface IObjectFactory
    {
        object CreateInstance(Type schema, object[] parameters);
    }
}
