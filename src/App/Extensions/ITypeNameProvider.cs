/*
 * Gives the overload suffix string for the type it is given.
 */
using System;

namespace App.Extensions
{
    internal interface ITypeNameProvider
    {
        string GetOverloadSuffix(Type type);
    }
}
